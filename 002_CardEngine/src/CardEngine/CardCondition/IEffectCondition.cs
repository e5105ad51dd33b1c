using CardEngine.CardEffect;

namespace CardEngine.CardCondition
{
    /// <summary>
    /// A condition on the effect being applied: an effect whose conditions fail is skipped.
    /// </summary>
    public interface IEffectCondition
    {
        bool IsFullfill(CardEffectContext effectContext);
    }
}
