/*
 * Roles tied to an organization. Each one applies to its organization's instance and to every
 * checkpoint or checkpoint-manager instance, and equals another only when both type and
 * organization match. OrganizerRole and ManagerRole derive from DirectorRole, so an attribute
 * requiring DirectorRole admits all three, while one requiring ManagerRole admits only managers.
 */
using System;

using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public class DirectorRole : BaseRole {
        #region Fields
        public InstanceID _organization;
        #endregion
        #region Ctor just associates organization for further AppliesTo call
        public DirectorRole(InstanceID organization) {
            if(organization == null)
                throw new ArgumentNullException("organization is null!");

            _organization = organization;
        }
        #endregion
        #region AppliesTo Management
        public override bool AppliesTo(InstanceID instanceID) {
            //Applies to any instances touching this.
            if(_organization == instanceID) return true;
            //Handle some special cases
            else if(instanceID.FullTypeName == typeof(ICheckpoint).FullName) return true;
            else if(instanceID.FullTypeName == typeof(ICheckpointManager).FullName) return true;
            return false;
        }
        #endregion
        #region Hashing & Comparing
        public override int GetHashCode() {
            int hash = 17;
            hash = hash * 31 + base.GetHashCode();
            hash = hash * 31 + _organization.GetHashCode();
            return hash;
        }
        public override bool Equals(object other) {
            // base.Equals has already checked the runtime type, so the cast succeeds.
            return base.Equals(other) && _organization == ((DirectorRole)other)._organization;
        }
        #endregion
    }
    public class OrganizerRole : DirectorRole {
        public OrganizerRole(InstanceID organization) : base(organization) { 
        }
    }
    public class ManagerRole : OrganizerRole {
        public ManagerRole(InstanceID organization) : base(organization) {
        }
    }
}
