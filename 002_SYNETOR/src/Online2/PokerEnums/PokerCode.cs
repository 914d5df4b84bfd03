/*
 * Names four poker codes, such as NotYourTurn and InvalidBet.
 */
namespace SYNETOR.Online2.PokerEnums
{
    public enum PokerCode
    {
        AlreadySittingAtTable, NotYourTurn, InvalidBet, InvalidCard
    }
}
