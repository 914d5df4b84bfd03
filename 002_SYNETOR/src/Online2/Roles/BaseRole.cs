/*
 * Base for all roles. A role's identity is its runtime type, and access is granted when the role
 * applies to the target instance and its type is the type an access attribute demands or derives
 * from it. Subclasses narrow AppliesTo to tie a role to one instance, and may widen HasAccess.
 */
using System;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public abstract class BaseRole : IRole {
        #region Protected/private fields & methods
        protected readonly Type _roleType;
        #endregion
        #region ctor
        public BaseRole() {
            // GetType returns the runtime subclass, so every derived role records its own type.
            _roleType = this.GetType();
        }
        #endregion
        #region AppliesTo Management
        /// <summary>
        /// By default, base role applies to every instance
        /// </summary>
        public virtual bool AppliesTo(InstanceID instanceID) {
            return true;
        }
        #endregion
        #region HasAccess Management
        protected virtual bool HasAccess(AccessAttribute access) {
            // Passes when the role is the required type or derives from it: an attribute requiring
            // PlayerRole admits AdminRole, but one requiring AdminRole rejects PlayerRole.
            return access.RoleType.IsAssignableFrom(_roleType);
        }
        #endregion
        #region IRole Members

        public bool CanAccess(InstanceID instanceID, AccessAttribute access) {
            return AppliesTo(instanceID) && HasAccess(access);
        }

        #endregion
        #region Hashing & Comparing
        public override int GetHashCode() {
            return _roleType.GetHashCode();
        }
        /// <summary>
        /// Two roles are equal exactly when their runtime types are the same; derived classes add
        /// their own fields on top of this check.
        /// </summary>
        public override bool Equals(object other) {
            if(ReferenceEquals(this, other)) return true;
            else if(ReferenceEquals(this, null) || ReferenceEquals(other, null)) return false;
            else if(other is BaseRole) return _roleType.Equals(((BaseRole)other)._roleType);
            return false;
        }

        public static bool operator !=(BaseRole a, BaseRole b) {
            return !(a == b);
        }
        public static bool operator ==(BaseRole a, BaseRole b) {
            if(ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            return a.Equals(b);
        }
        #endregion
    }
}
