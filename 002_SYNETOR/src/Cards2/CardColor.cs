namespace SYNETOR.Cards2
{
    /// <summary>
    /// Colors of Cards.
    /// </summary>
    public enum CardColor { Black, Red }
}
