/*
 * Tournament lifecycle events with explicit codes; Unknown is 0 and so the default.
 */
namespace SYNETOR.Online2 {

    public enum TournamentEvent {
        Unknown = 0,
        Start = 1,
        Pause = 2,
        Resume = 3,
        End = 4,
        PlayerEliminated = 5,
    }
}
