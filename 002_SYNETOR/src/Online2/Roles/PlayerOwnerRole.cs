/*
 * Owner role with its own runtime type; attributes requiring OwnerRole also admit it.
 */
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.Roles {
    public class PlayerOwnerRole : OwnerRole {
        public PlayerOwnerRole(InstanceID instanceID) : base(instanceID) { 
        }
    }
}
