/*
 * Effect condition that passes only when the effect context holds no targets; it is the inverse of
 * HasTarget.
 */
using System;
using CardEngine.CardEffect;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class HasNoTarget : BaseCondition, IEffectCondition
    {
        public bool IsFullfill(CardEffectContext effectContext)
        {
            return !effectContext.HasTargets();
        }
    }
}
