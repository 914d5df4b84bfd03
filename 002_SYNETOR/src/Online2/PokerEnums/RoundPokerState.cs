namespace SYNETOR.Online2.PokerEnums
{
    public enum RoundPokerState
    {
        Initialization, 
        Betting, 
        NewTurn, 
        Concluding, 
        ConcludingNoShow, 
        Finalized,
        /// <summary>
        /// No round state known yet.
        /// </summary>
        None
    }
}
