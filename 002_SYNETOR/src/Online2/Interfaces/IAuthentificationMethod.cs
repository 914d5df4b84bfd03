namespace SYNETOR.Online2.Interfaces {
    /// <summary>
    /// A way for a player to prove who they are, such as a password.
    /// </summary>
    public interface IAuthentificationMethod {
    }
}
