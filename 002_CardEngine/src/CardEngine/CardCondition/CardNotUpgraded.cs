/*
 * Negates CardUpgraded's shared check, so both the effect and target forms pass only while the
 * card's upgrade level is zero or below. The target itself is ignored.
 */
using System;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class CardNotUpgraded : BaseCondition, ITargetCondition, IEffectCondition
    {
        public bool IsFullfill(CardEffectContext effectContext)
        {
            return !CardUpgraded.IsFullfillCommon(effectContext);
        }

        public bool IsFullfillForTarget(CardTargetContext targetContext, Target target)
        {
            return !CardUpgraded.IsFullfillCommon(targetContext);
        }
    }
}
