/*
 * Target condition that passes only when the card's weapon has a loaded arrow descriptor that
 * allows targeting empty cells. The target argument itself is never inspected.
 */
using System;
using CardEngine.CardTarget;
using GameplayAttributes;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class ArrowEffectAllowEmptyCellTargeting : BaseCondition, ITargetCondition
    {
        public bool IsFullfillForTarget(CardTargetContext targetContext, Target target)
        {
            if (targetContext.Weapon != null)
            {
                ArrowDescriptor arrowDescriptor = targetContext.Weapon.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.loadedArrow);
                if (arrowDescriptor)
                {
                    return arrowDescriptor.allowEmptyCellTargeting;
                }
            }

            // No weapon, or no loaded arrow descriptor, means false.
            return false;
        }
    }
}
