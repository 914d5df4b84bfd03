/*
 * Root role type; an attribute requiring it admits every role derived from it.
 */
using SYNETOR.Online2.Attributes;

namespace SYNETOR.Online2.Roles {
    public class AnonymousRole : BaseRole {
    }
}
