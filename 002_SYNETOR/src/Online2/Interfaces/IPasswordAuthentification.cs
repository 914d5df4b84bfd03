/*
 * Password credential exposing algorithm, hash and salt; Validate checks password bytes and Change
 * takes old and new bytes.
 */
namespace SYNETOR.Online2.Interfaces {
    using SYNETOR.Online2;

    public interface IPasswordAuthentification : IAuthentificationMethod {
        HashAlgorithm Algorithm { get; }

        byte[] Hash { get; }

        byte[] Salt { get; }

        bool Validate(byte[] password);

        bool Change(byte[] oldPassword, byte[] newPassword);
    }
}
