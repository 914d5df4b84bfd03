namespace SYNETOR.Online2.PokerEnums
{
    public enum RoundPokerPlayerActionType
    {
        ForcedBid,
        Bet,
        Fold,
        Check,
        Call,
        Raise,
        AllIn,
        FlipCards,
        /// <summary>
        /// Any input that starts a new turn (river, etc.)
        /// </summary>
        NewTurn,
        /// <summary>
        /// Won a pot; shown as a sticker.
        /// </summary>
        WINNER
    }
}
