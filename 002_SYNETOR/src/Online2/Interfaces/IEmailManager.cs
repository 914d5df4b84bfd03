/*
 * Sends verification and password-reset emails to a given address.
 */
namespace SYNETOR.Online2.Interfaces {
    public interface IEmailManager {
        void SendVerificationEmail(string email);

        void SendResetEmail(string email);
    }
}
