namespace SYNETOR.Cards2
{
    /// <summary>
    /// Kind of a Card.
    /// </summary>
    public enum CardKind
    {
        Spade,
        Club,
        Diamond,
        Heart,
        Other
    }
}
