namespace SYNETOR.Cards2
{
    /// <summary>
    /// Value of a Card.
    /// </summary>
    public enum CardValue
    {
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King,
        Ace,
        Joker
    }
}
