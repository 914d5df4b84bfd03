/*
 * Admins pass their own type check and also any attribute a ManagerRole passes, at every instance.
 */
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public class AdminRole : PlayerRole {
        protected override bool HasAccess(AccessAttribute access) {
            return base.HasAccess(access) || access.RoleType.IsAssignableFrom(typeof(ManagerRole));
        }
    }
    public class SuperAdminRole : AdminRole {
    }
}
