/*
 * Pooled payload raised while an attack is being prepared, so listeners can add extra damage
 * before it lands. Extra sources are collected through AddAdditionalDamageSource and read back
 * later, either merged into a caller's DamageContext or as a plain sum.
 */
using System.Collections.Generic;
using EVROLIN;

namespace CardEngine.CardEffect.Triggers
{
    public class OnCharacterPrepareAttack : CardEffectTriggerBase
    {
        /// <summary>
        /// Created on the first add and only cleared on reset, so a pooled instance reuses its list
        /// across attacks.
        /// </summary>
        private List<DamageContext> additionalDamageSources;
        public ICharacter Character { get; private set; }
        public ICharacter Target { get; private set; }
        public DamageContext DamageContext { get; private set; }
        public OnCharacterPrepareAttack Init(
            ICharacter character,
            ICharacter target,
            DamageContext damageContext)
        {
            Character = character;
            Target = target;
            DamageContext = damageContext;
            return this;
        }
        /// <summary>
        /// Changes the caller's context by ref, not the stored DamageContext property. Example: a
        /// base damageValue of 5 with sources of 3 and 2 gives 10, and the damage type flags are
        /// OR-ed together. Weapon, dealer and dodged data are not merged; such sources log an
        /// error, yet their value and type are still added.
        /// </summary>
        public void MergeAdditionalDamageSources(ref DamageContext damageContext)
        {
            if (additionalDamageSources is not null && additionalDamageSources.Count > 0)
            {
                foreach (var source in additionalDamageSources)
                {
                    if (source.damageWeapon is not null)
                    {
                        UnityEngine.Debug.LogError("Merging additional damage sources with weapon is not supported yet");
                    }
                    if (source.damageDealer is not null)
                    {
                        UnityEngine.Debug.LogError("Merging additional damage sources with dealer is not supported yet");
                    }
                    if (source.dodged)
                    {
                        UnityEngine.Debug.LogError("Merging additional damage sources that were dodged is not supported yet");
                    }
                    damageContext.damageValue += source.damageValue;
                    damageContext.damageType |= source.damageType;
                }
            }
        }
        
        public void AddAdditionalDamageSource(DamageContext damageContext)
        {
            additionalDamageSources ??= new();
            
            // Duplicates are kept, so adding the same context twice counts its damage twice.
            additionalDamageSources.Add(damageContext);
        }

        /// <summary>
        /// Sums damageValue only, and returns 0 when nothing was added.
        /// </summary>
        public int GetTotalAdditionalDamage()
        {
            int totalAdditionalDamage = 0;
            if (additionalDamageSources is not null)
            {
                foreach (var source in additionalDamageSources)
                {
                    totalAdditionalDamage += source.damageValue;
                }
            }

            return totalAdditionalDamage;
        }
        public override void ResetCore()
        {
            base.ResetCore();
            Character = null;
            Target = null;
            DamageContext = default;

            if (additionalDamageSources is not null)
            {
                additionalDamageSources.Clear();    
            }
        }
    }
}
