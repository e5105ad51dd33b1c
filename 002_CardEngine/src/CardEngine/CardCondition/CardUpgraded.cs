/*
 * Passes when the card instance's upgrade level is above zero, for both effect checks and target
 * checks.
 */
using System;
using CardEngine.CardEffect;
using CardEngine.CardTarget;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class CardUpgraded : BaseCondition, ITargetCondition, IEffectCondition
    {
        public bool IsFullfill(CardEffectContext effectContext)
        {
            return IsFullfillCommon(effectContext);
        }

        public bool IsFullfillForTarget(CardTargetContext targetContext, Target target)
        {
            return IsFullfillCommon(targetContext);
        }

        /// <summary>
        /// Also used by CardNotUpgraded; it takes the common base context so effect and target
        /// contexts share it. Level 1 passes, level 0 fails.
        /// </summary>
        public static bool IsFullfillCommon(CardEffectContextBase context)
        {
            return context.CardInstance.GetUpgradeLevel() > 0;
        }
    }
}
