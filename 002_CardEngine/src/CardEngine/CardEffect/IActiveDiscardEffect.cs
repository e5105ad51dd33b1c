namespace CardEngine.CardEffect
{
    /// <summary>
    /// Marks the effects an active discard may hold.
    /// </summary>
    public interface IActiveDiscardEffect
    {
    }
}
