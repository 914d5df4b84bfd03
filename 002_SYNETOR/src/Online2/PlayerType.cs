/*
 * Whether a player is human or AI; Human, value 0, is the default.
 */
namespace SYNETOR.Online2 {

    public enum PlayerType {
        Human,
        AI
    }
}
