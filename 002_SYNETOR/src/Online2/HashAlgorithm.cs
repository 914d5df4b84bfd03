/*
 * Hash algorithm choices, used by IPasswordAuthentification.Algorithm; SHA1 is the only member.
 */
namespace SYNETOR.Online2 {

    public enum HashAlgorithm {
        SHA1
    }
}
