/*
 * Multiplies damage by a fixed factor and publishes that factor, as a rounded percentage, for card
 * text.
 */
using System;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    [Serializable]
    internal class ConstantMultiplier : DamageModifierBase, ITargetDamageModifier, IBaseDamageModifier
    {
        [SerializeField]
        private float multiplier = 1f;

        [SerializeField]
        private string multiplierPercentToken = "multiplierPercent";

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            return damage * multiplier;
        }

        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext)
        {
            // Math.Round works on the factor times 100: a multiplier of 1.25 shows as 125. A null
            // preview context skips this.
            previewContext?.SetSmartStringArg(multiplierPercentToken, Math.Round(multiplier * 100f));
        }
    }
}
