using ExpressionEngine;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    using System;
    /// <summary>
    /// Adds the weapon's height advantage attribute once for each unit of height the user stands
    /// above the target.
    /// </summary>
    [Serializable]
    internal class ApplyHeightAdvantage : DamageModifierBase, ITargetDamageModifier
    {
        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            // The difference is rounded. Being below the target, or having no weapon, adds nothing.
            // For example, a gap of 2 with an attribute of 3 adds 6.
            if (effectContext.Weapon != null)
            {
                int heightDif = Mathf.RoundToInt(effectContext.CardUser.NavigationAnchor.CurrentCell.GetPosition().y - target.cell.GetPosition().y);
                damage += Math.Max(heightDif, 0) * effectContext.Weapon.AttributesComponent.GetCurrentValue(
                    GlobalSettings.GameplayAttributes.heightAdvantage);
            }
            return damage;
        }
    }
}
