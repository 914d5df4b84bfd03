/*
 * Acts as one role built from several. It applies to an instance, or grants an access, as soon as
 * any member role does, so an empty group grants nothing. Members are kept in a list copied from
 * the constructor argument without repeats, and AddRole ignores roles already present by Equals.
 * Equality and hashing ignore order, so two groups with the same members compare equal whatever
 * order they were added in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public class GroupToken : IRole, IEnumerable<IRole> {
        #region Fields
        protected readonly List<IRole> roles;
        #endregion
        #region Ctor just associates a list of roles for further call
        public GroupToken(IEnumerable<IRole> roles) {
            this.roles = roles.Distinct().ToList();
        }
        #endregion
        #region Protected/private fields & methods
        public void AddRole(IRole role) {
            // Duplicates are found with each member's Equals, so two BaseRole instances of the
            // same type count as one.
            if(roles.Any((r) => r.Equals(role)))
                return;
            roles.Add(role);
        }
        public void RemoveRole(IRole role) {
            roles.RemoveAll((r) => r.Equals(role));
        }
        #endregion
        #region IRole Members
        #region AppliesTo
        public virtual bool AppliesTo(InstanceID instanceID) {
            return roles.Any((r) => r.AppliesTo(instanceID));
        }
        #endregion
        #region CanAccess (based on previous methods)
        public bool CanAccess(InstanceID instanceID, AccessAttribute access) {
            return roles.Any((r) => r.CanAccess(instanceID, access));
        }
        #endregion
        #region Hashing & Comparing
        public override int GetHashCode() {
            int hash = 17;
            // XOR makes the hash independent of member order, which matches how Equals compares.
            foreach(IRole role in roles)
                hash ^= role.GetHashCode();
            return hash;
        }
        public override bool Equals(object other) {
            if(ReferenceEquals(this, other)) return true;
            else if(ReferenceEquals(this, null) || ReferenceEquals(other, null)) return false;
            else if(other is GroupToken) {
                GroupToken as_token = (GroupToken)other;
                // Equal counts plus an empty set difference mean every member here has an equal
                // member in the other group.
                return roles.Count == as_token.roles.Count && !roles.Except(as_token.roles).Any();
            }
            return false;
        }
        #endregion
        #endregion
        #region IEnumerable<IRole> Members
        public IEnumerator<IRole> GetEnumerator() {
            return roles.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }
        #endregion
        #region Hashing & Comparing
        public static bool operator !=(GroupToken a, GroupToken b) {
            return !(a == b);
        }
        public static bool operator ==(GroupToken a, GroupToken b) {
            if(ReferenceEquals(a, null))
                return ReferenceEquals(b, null) ? true : b.Equals(a);
            return a.Equals(b);
        }
        #endregion
    }
}
