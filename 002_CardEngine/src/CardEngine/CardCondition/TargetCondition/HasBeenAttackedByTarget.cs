/*
 * Passes when the card user's life component lists, among its LastAttackers, one whose
 * OriginalCharacter is the target character's OriginalCharacter. A missing target, character or
 * life component fails.
 */
using System;
using CardEngine.CardCondition;
using CardEngine.CardEffect;
using EVROLIN;
namespace CardEngine.CardCondition.TargetCondition
{
    [Serializable]
    public class HasBeenAttackedByTarget : BaseCondition, ITargetCondition
    {
        public bool IsFullfillForTarget(CardTarget.CardTargetContext targetContext, Target target)
        {
            return target != null && target.character != null && targetContext.CardUser.TryGetComponent(out BaseLifeComponent baseLifeComponent) &&
                   baseLifeComponent.LastAttackers.Exists(damageDealer => damageDealer.OriginalCharacter == target.character.OriginalCharacter);
        }
    }
}
