/*
 * Role bound to one owned instance. It applies only to the InstanceID given at construction, and
 * two owner roles are equal only when they have the same type and the same instance.
 */
using System;
using SYNETOR.Online2.Interfaces;

namespace SYNETOR.Online2.Roles {
    public class OwnerRole : BaseRole {
        #region Fields
        public InstanceID _instanceID;
        #endregion
        #region Ctor just associates instance for further AppliesTo call
        public OwnerRole(InstanceID instanceID) {
            if(instanceID == null)
                throw new ArgumentNullException("instanceID is null!");

            _instanceID = instanceID;
        }
        #endregion
        #region AppliesTo Management
        public override bool AppliesTo(InstanceID instanceID) {
            if(_instanceID == instanceID) return true;
            else return false;
        }
        #endregion
        #region Hashing & Comparing
        public override int GetHashCode() {
            int hash = 17;
            hash = hash * 31 + base.GetHashCode();
            hash = hash * 31 + _instanceID.GetHashCode();
            return hash;
        }
        public override bool Equals(object other) {
            // base.Equals returns true only for a role of the same runtime type, so the cast to
            // OwnerRole cannot fail once that check passes.
            return base.Equals(other) && _instanceID == ((OwnerRole)other)._instanceID;
        }
        #endregion
    }
}
