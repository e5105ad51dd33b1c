/*
 * Multiplies damage by the current value of one gameplay attribute, read from the card user, the
 * battle manager, the card or the weapon as configured. Only int and float attributes are read;
 * any other kind logs a message and falls back to a neutral multiplier. In Percent mode the value
 * is divided by 100 before multiplying. The raw value, rounded, can also be published as a
 * smart-string argument.
 */
using GameplayAttributes;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    using System;
    [Serializable]
    internal class GameplayAttributesMultiplier : DamageModifierBase, IBaseDamageModifier
    {
        protected enum AttributeProvider
        {
            CardUser,
            BattleManager,
            Card,
            Weapon
        }

        private enum MultiplierType
        {
            Percent,
            Value
        }

        [SerializeField] 
        private AttributeProvider attributeProvider;

        [SerializeField] 
        private GameplayAttributes.AttributeDescriptor attribute;

        [SerializeField]
        private MultiplierType type = MultiplierType.Value;
        
        /// <summary>
        /// An empty token skips publishing. The published value is the raw attribute, before any
        /// percent division.
        /// </summary>
        [SerializeField] private string multiplierToken = "";

        private float GetMultiplierValue(CardEffectContext effectContext)
        {
            if (attribute is IntAttribute intAttribute)
            {
                return GetAttributeValue(intAttribute, effectContext);
            }
            else if (attribute is FloatAttribute floatAttribute)
            {
                return GetAttributeValue(floatAttribute, effectContext);
            }

            Debug.Log($"Invalid attribute {attribute} used for GameplayAttributesMultiplier ");

            // The fallback is neutral after the percent division: 100 becomes 1, so damage passes
            // through unchanged.
            if (type == MultiplierType.Percent)
            {
                return 100f;
            }

            return 1f;
        }

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            float multiplier = GetMultiplierValue(effectContext);

            // Example: a Percent attribute of 50 halves 40 damage to 20, while in Value mode an
            // attribute of 2 doubles it to 80.
            if (type == MultiplierType.Percent)
            {
                multiplier /= 100f;
            }

            return damage * multiplier;
        }

        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if (multiplierToken != null && multiplierToken.Length > 0)
            {
                previewContext?.SetSmartStringArg(multiplierToken, Math.Round(GetMultiplierValue(effectContext)));
            }
        }


        /// <summary>
        /// Generic over ValueAttribute&lt;T&gt;, so int and float attributes share one provider
        /// switch; the result widens to float in GetMultiplierValue.
        /// </summary>
        private T GetAttributeValue<T>(ValueAttribute<T> attribute, CardEffectContext effectContext) where T : IEquatable<T>
        {
            switch (attributeProvider)
            {
                case AttributeProvider.CardUser: return effectContext.CardUser.AttributesComponent.GetCurrentValue(attribute);
                case AttributeProvider.BattleManager: return effectContext.BattleManager.AttributesComponent.GetCurrentValue(attribute);
                case AttributeProvider.Card: return effectContext.CardAttributes.GetCurrentValue(attribute);
                case AttributeProvider.Weapon when effectContext.Weapon != null:
                    return effectContext.Weapon.AttributesComponent.GetCurrentValue(attribute);
                // With no weapon, the attribute's default value is used instead of reading a
                // component.
                case AttributeProvider.Weapon:
                    GenericValue defaultValue = attribute.GetDefaultValue();
                    return defaultValue.GetValue<T>();
                default: return default;
            }
        }
    }
}
