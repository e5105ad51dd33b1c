/*
 * Effect condition that passes when the effect context reports having targets.
 */
using System;
using CardEngine.CardEffect;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class HasTarget : BaseCondition, IEffectCondition
    {
        public bool IsFullfill(CardEffectContext effectContext)
        {
            return effectContext.HasTargets();
        }
    }
}
