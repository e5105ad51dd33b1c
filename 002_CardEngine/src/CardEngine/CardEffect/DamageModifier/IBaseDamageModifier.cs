namespace CardEngine.CardEffect.DamageModifier
{
    /// <summary>
    /// Marks the modifiers that may change the damage of an effect before its targets are known.
    /// </summary>
    internal interface IBaseDamageModifier
    {
    }
}
