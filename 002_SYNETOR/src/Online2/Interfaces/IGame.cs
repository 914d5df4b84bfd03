/*
 * Game description: name, variant, player-count limits, and table, round and tournament type codes
 * held as ushort.
 */
namespace SYNETOR.Online2.Interfaces {
    public interface IGame {
        string Name { get; set; }
        string Variant { get; set; }
        int MaxPlayers { get; set; }
        int MinPlayers { get; set; }
        ushort TableType { get; set; }
        ushort RoundType { get; set; }
        ushort TournamentType { get; set; }
    }
}
