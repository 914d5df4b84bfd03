/*
 * Gives a player's state in a poker round: betting, folded or all-in.
 */
namespace SYNETOR.Online2.PokerEnums
{
    public enum RoundPokerPlayerStatus
    {
        Betting, 
        Folded, 
        AllIn
    }
}
