/*
 * Passes when the card user's life component lists, among its LastDamageDealers, one whose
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
    public class HasReceivedDamageFromTarget : BaseCondition, ITargetCondition
    {
        public bool IsFullfillForTarget(CardTarget.CardTargetContext targetContext, Target target)
        {
            return target != null && target.character != null && targetContext.CardUser.TryGetComponent(out BaseLifeComponent baseLifeComponent) &&
                   baseLifeComponent.LastDamageDealers.Exists(damageDealer => damageDealer.OriginalCharacter == target.character.OriginalCharacter);
        }
    }
}
