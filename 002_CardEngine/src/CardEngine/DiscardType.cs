namespace CardEngine
{
    public enum DiscardType
    {
        /// <summary>
        /// The player discards the card on purpose, for its active discard effects.
        /// </summary>
        ActiveDiscard,
        /// <summary>
        /// A card discarded by the rules: after being played, at the end of the turn, by an effect.
        /// </summary>
        Normal
    }
}
