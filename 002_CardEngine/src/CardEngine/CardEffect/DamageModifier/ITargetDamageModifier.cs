namespace CardEngine.CardEffect.DamageModifier
{
    /// <summary>
    /// Marks the modifiers that may change the damage of an effect for one target.
    /// </summary>
    internal interface ITargetDamageModifier
    {
    }
}
