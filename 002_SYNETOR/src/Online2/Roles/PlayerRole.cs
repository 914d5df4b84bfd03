/*
 * Derives from AnonymousRole, so it passes any check an anonymous role passes.
 */
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public class PlayerRole : AnonymousRole {
    }
}
