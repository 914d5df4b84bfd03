/*
 * Decides whether a role applies to an instance and permits a given access.
 */
using Lanlavel.Base;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles
{
    public interface IRole
    {
        bool AppliesTo(InstanceID instanceID);
        bool CanAccess(InstanceID instanceID, AccessAttribute access);
    }
}
