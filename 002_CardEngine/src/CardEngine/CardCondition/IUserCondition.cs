namespace CardEngine.CardCondition
{
    /// <summary>
    /// A condition on who may play a card, checked before the card is played.
    /// </summary>
    public interface IUserCondition
    {
        bool IsFullfillForCardUser(EVROLIN.ICharacter cardUser, Battle.BattleManagerBase battleManager);
    }
}
