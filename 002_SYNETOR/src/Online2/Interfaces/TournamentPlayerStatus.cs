/*
 * Lists a tournament player's standing, with explicit values zero through three.
 */
namespace SYNETOR.Online2.Interfaces
{
    public enum TournamentPlayerStatus
    {
        Waiting = 0,
        Playing = 1,
        Lost = 2,
        Won = 3
    }
}
