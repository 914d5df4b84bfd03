/*
 * Tournament lifecycle stages; Design, value 0, is the default for unset fields.
 */
namespace SYNETOR.Online2 {
    public enum TournamentStatus {
        Design,
        Published,
        Registering,
        Waiting,
        Live,
        Pause,
        Finished,
        Cancelled
    }
}
