/*
 * Poker hand categories, declared from strongest to weakest after Unknown, which as value 0 is the
 * default.
 */
namespace SYNETOR.Cards2.Poker
{
    /// <summary>
    /// Kind of a hand.
    /// </summary>
    public enum HandType
    {
        Unknown,
        RoyalFlush,
        StraightFlush,
        FourKind,
        FullHouse,
        Flush,
        Straight,
        ThreeKind,
        TwoPairs,
        OnePair,
        HighCard
    }
}
