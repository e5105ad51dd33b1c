namespace CardEngine
{
    /// <summary>
    /// The pile a card is sent to. Invalid is no pile: an exhausted card.
    /// </summary>
    public enum CardDestination
    {
        Deck,
        Discard,
        Hand,
        Invalid
    }
}
