/*
 * Multiplies damage by a number read from the effect blackboard under a configurable key. The
 * number is treated either as a plain factor or as a percentage.
 */
using ExpressionEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    using System;
    using UnityEngine;
    [Serializable]
    internal class BlackBoardMultiplier : DamageModifierBase, ITargetDamageModifier, IBaseDamageModifier
    {
        private enum MultiplierType
        {
            Percent,
            Value
        }

        [SerializeField]
        private MultiplierType type;

        [SerializeField]
        private string valueName = "damagePercent";

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            float multiplier = effectContext.GetValueFromBlackBoard(valueName);
            if (type == MultiplierType.Percent)
            {
                // Percent mode divides by 100: a stored 150 turns 20 damage into 30.
                multiplier /= 100f;
            }

            return damage * multiplier;
        }
    }
}
