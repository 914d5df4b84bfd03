/*
 * Ways a user can authenticate; Password is the only member and the default.
 */
namespace SYNETOR.Online2 {

    public enum UserAuthentificationMethod {
        Password,
    }
}
