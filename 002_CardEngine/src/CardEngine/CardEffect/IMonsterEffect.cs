namespace CardEngine.CardEffect
{
    /// <summary>
    /// Marks the effects a monster's action may hold.
    /// </summary>
    public interface IMonsterEffect
    {
    }
}
