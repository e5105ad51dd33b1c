/*
 * Evaluates a serialized attribute condition against the target character's attributes. A null
 * target, or one with no character, fails before the condition is evaluated.
 */
using System;
using CardEngine.CardCondition;
using CardEngine.CardEffect;
using GameplayAttributes;
using UnityEngine;
namespace CardEngine.CardCondition.TargetCondition
{
    [Serializable]
    public class CompareTargetAttributes : BaseCondition, ITargetCondition
    {
        [SerializeField]
        private SerializedCondition condition;

        public bool IsFullfillForTarget(CardTarget.CardTargetContext targetContext, Target target)
        {
            return target != null && target.character != null && condition.IsTrue(target.character.AttributesComponent);
        }
    }
}
