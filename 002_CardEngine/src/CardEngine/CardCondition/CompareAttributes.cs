/*
 * Evaluates a serialized attribute condition against the card user's attributes. The target form
 * ignores the target and reuses the user check.
 */
using System;
using GameplayAttributes;
using UnityEngine;
namespace CardEngine.CardCondition
{
    [Serializable]
    public class CompareAttributes : BaseCondition, IUserCondition, ITargetCondition
    {
        [SerializeField]
        private SerializedCondition condition;

        public bool IsFullfillForCardUser(EVROLIN.ICharacter cardUser, Battle.BattleManagerBase battleManager)
        {
            return condition.IsTrue(cardUser.AttributesComponent);
        }

        public bool IsFullfillForTarget(CardTarget.CardTargetContext targetContext, Target target)
        {
            // The battle manager is passed as null because the user check never reads it.
            return IsFullfillForCardUser(targetContext.CardUser, null);
        }
    }
}
