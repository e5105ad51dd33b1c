/*
 * Keeps life and armor in the AttributesComponent on the same object, never in fields of its own,
 * and changes them only by adding permanent Add modifiers. ApplyDamage lets armor absorb part of a
 * hit, then LoseLife takes the rest from life and raises onDamage, and raises onDie once, when
 * life first reaches zero. Whoever hits or hurts the character is appended to two public lists.
 */
using System.Collections.Generic;
using GameplayAttributes;
using GameplayAttributes.Modifiers;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Life and armor are the character's life and armor attributes: the base life is the maximum,
    /// the current life what is left. Armor absorbs damage and is used up by it.
    /// </summary>
    public class BaseLifeComponent : MonoBehaviour
    {
        public UnityEvent<int> onDamage = new();

        public UnityEvent onDie = new();

        public List<ICharacter> LastAttackers { get; } = new List<ICharacter>();

        public List<ICharacter> LastDamageDealers { get; } = new List<ICharacter>();

        private IAttributesComponent Attributes => GetComponent<AttributesComponent>();

        public int Life => Attributes.GetCurrentValue(GlobalSettings.GameplayAttributes.life);

        public int MaxLife => Attributes.GetBaseValue(GlobalSettings.GameplayAttributes.life);

        public int Armor => Attributes.GetCurrentValue(GlobalSettings.GameplayAttributes.armor);

        public bool IsDead() => Life <= 0;

        /// <summary>
        /// Returns the damage taken after armor.
        /// </summary>
        public int ApplyDamage(DamageContext damageContext)
        {
            if (damageContext.damageDealer != null)
            {
                // The attacker is recorded even when armor absorbs the whole hit; only hits that
                // reach life add to LastDamageDealers.
                LastAttackers.Add(damageContext.damageDealer);
            }
            // Example: armor 3 against 5 damage absorbs 3, leaving armor 0 and 2 damage; armor 8
            // absorbs 5, leaving armor 3, and no life is lost and onDamage is not raised.
            int absorbed = Mathf.Clamp(Armor, 0, damageContext.damageValue);
            AddToCurrentValue(GlobalSettings.GameplayAttributes.armor, -absorbed);
            int damage = damageContext.damageValue - absorbed;
            if (damage > 0)
            {
                if (damageContext.damageDealer != null)
                {
                    LastDamageDealers.Add(damageContext.damageDealer);
                }
                LoseLife(damage);
            }
            return damage;
        }

        public void Kill(DamageContext damageContext)
        {
            if (damageContext.damageDealer != null)
            {
                LastDamageDealers.Add(damageContext.damageDealer);
            }
            // Armor is skipped, and onDamage receives the life that was left.
            LoseLife(Life);
        }

        /// <summary>
        /// Heals up to the maximum life; with no amount, heals fully.
        /// </summary>
        public void Heal(int amount = int.MaxValue)
        {
            // Example: MaxLife 20, Life 15, the default amount gives Min(int.MaxValue, 5) = 5, so
            // life never goes above the maximum.
            AddToCurrentValue(GlobalSettings.GameplayAttributes.life, Mathf.Min(amount, MaxLife - Life));
        }

        public void RestoreFullLife()
        {
            Heal();
        }

        /// <summary>
        /// Raises the maximum life, and the current life with it.
        /// </summary>
        public void AddToBaseValue(int value)
        {
            Attributes.AddModifier(new ValueModifier(GlobalSettings.GameplayAttributes.life, value, ValueModifier.Operation.Add, Modifier.Target.BaseValue, LifeSpan.Permanent, 0));
        }

        private void LoseLife(int damage)
        {
            bool wasDead = IsDead();
            // Example: Life 4 and damage 7 subtracts 4, leaving 0, while onDamage still receives
            // 7.
            AddToCurrentValue(GlobalSettings.GameplayAttributes.life, -Mathf.Min(damage, Life));
            onDamage.Invoke(damage);
            // Checking wasDead keeps onDie from being raised again when a dead character is hit.
            if (!wasDead && IsDead())
            {
                onDie.Invoke();
            }
        }

        private void AddToCurrentValue(AttributeDescriptor attribute, int value)
        {
            // A zero change adds no modifier, so healing at full life or hitting with no armor
            // leaves the attributes untouched.
            if (value != 0)
            {
                Attributes.AddModifier(new ValueModifier(attribute, value, ValueModifier.Operation.Add, Modifier.Target.CurrentValue, LifeSpan.Permanent, 0));
            }
        }
    }
}
