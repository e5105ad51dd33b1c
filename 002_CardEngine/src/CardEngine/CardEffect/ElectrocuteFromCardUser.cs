/*
 * Card effect that sends an electrical damage chain out from the card user's cell through the
 * damage propagation manager, and fills the card text with the damage, the range and the weapon
 * bonus. The immediate path and the coroutine path both go through DoApplyEffect, and the
 * coroutine then waits until the manager stops propagating damage. Damage is a fixed amount plus,
 * as configured, the user's weapon or magic damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.GameUI;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class ElectrocuteFromCardUser : CardEffectBase, IMonsterEffect
    {
        public override bool SupportPreview => true;

        /// <summary>
        /// Selects which of the user's weapon values, if any, is added to the fixed damage.
        /// </summary>
        private enum WeaponDamageType
        {
            None,
            WeaponDamage,
            MagicDamage
        }
        /// <summary>
        /// When set, the coroutine does not end until the damage chain has finished.
        /// </summary>
        [SerializeField] bool waitForDamagePropagation = true;
        /// <summary>
        /// Starts the chain from the weapon tip instead of the cell position; ignored in preview.
        /// </summary>
        [SerializeField] bool startOnWeaponTip = true;
        [SerializeField] private ExpressionEngine.IntExpression<CardEffectExpressionContext> electrocutionRange;
        [SerializeField] private string descriptionToken = "damage";
        [SerializeField] private string rangeToken = "range";
        [SerializeField] private string weaponDamageToken = "weapon_damage";

        [SerializeField] private WeaponDamageType applyWeaponDamage;
        [SerializeField] private int damage;

        [SerializeField] private CharacterFilter characterFilter = CharacterFilter.All;

        public override bool IsAttackEffect()
        {
            return true;
        }
        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            DoApplyEffect(effectContext, previewContext);
        }

        /// <summary>
        /// Runs the effect with no preview, then yields one frame at a time while damage is still
        /// propagating.
        /// </summary>
        protected override IEnumerator OnApplyEffectCoroutine(CardEffectContext effectContext)
        {
            DoApplyEffect(effectContext, null);

            if (!effectContext.immediate)
            {
                if (waitForDamagePropagation)
                {
                    while (effectContext.DamagePropagationManager.IsPropagatingDamage())
                    {
                        yield return null;
                    }
                }
                
            }
            else
            {
                Debug.LogError("You shouldn't be in immediate mode here");
            }

        }

        void DoApplyEffect(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if ( effectContext.CardUser != null)
            {
                if (applyWeaponDamage == WeaponDamageType.WeaponDamage)
                {
                    // Wrapped in a red color tag; the text is only filled when there is a preview
                    // context.
                    previewContext?.SetSmartStringArg(weaponDamageToken, string.Format("<color=red>{0}</color>", effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter)));
                }
                else if(applyWeaponDamage == WeaponDamageType.MagicDamage)
                {
                    previewContext?.SetSmartStringArg(weaponDamageToken, string.Format("<color=red>{0}</color>", effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter)));
                }
            }

            // The range is evaluated and shown even when there is no card user.
            int range = electrocutionRange.Evaluate(new ExpressionEngine.ContextAllocator<CardEffectExpressionContext>(()=>new CardEffectExpressionContext(effectContext)));
            previewContext?.SetSmartStringArg(rangeToken, range);
            
            // Weapon-based damage needs a card user. With None the block still runs for the text,
            // and the chain, which starts from the user's cell, needs a user.
            if ( applyWeaponDamage == WeaponDamageType.None || effectContext.CardUser != null )
            {
                int finalElectrocuteDamage = ComputeBaseDamage(effectContext);
                if (effectContext.CardUser != null)
                {
                    var startingPosition = effectContext.CardUser.NavigationAnchor.CurrentCell.GetPosition();
                    // The weapon tip is used only outside preview and only when a weapon is set;
                    // otherwise the start stays at the position of the user's cell.
                    if ( previewContext == null && startOnWeaponTip)
                    {
                        if (effectContext.Weapon != null)
                        {
                            startingPosition = effectContext.Weapon.GetWeaponTipTransform().position;
                        }
                    }
                    // The chain is seeded at the user's current cell, with startingPosition passed
                    // separately as the world point it starts from.
                    effectContext.DamagePropagationManager.ElectrocuteFromCell( effectContext.CardUser.NavigationAnchor.CurrentCell, startingPosition,
                        finalElectrocuteDamage, range, characterFilter, effectContext.characterDamaged, previewContext);
                }
                // Set even without a card user, so with None the text still shows the fixed
                // damage.
                previewContext?.SetSmartStringArg(descriptionToken,
                    string.Format("<color=red>{0}</color>", finalElectrocuteDamage));
            }
        }

        /// <summary>
        /// Adds the chosen weapon value to the fixed damage, so damage 4 with a weapon damage of 6
        /// gives 10. It needs a card user unless the type is None, which the caller checks.
        /// </summary>
        int ComputeBaseDamage(CardEffectContext effectContext)
        {
            int finalElectrocuteDamage = damage;
            if (applyWeaponDamage == WeaponDamageType.WeaponDamage)
            {
                finalElectrocuteDamage += effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter);
            }
            if (applyWeaponDamage == WeaponDamageType.MagicDamage)
            {
                finalElectrocuteDamage += effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter);
            }
            return finalElectrocuteDamage;
        }

        /// <summary>
        /// Adds the help entry that explains the weapon or magic damage bonus when one applies.
        /// </summary>
        protected override void OnCollectHelpData(HelpDataCollection helpDatas)
        {
            if (applyWeaponDamage == WeaponDamageType.WeaponDamage)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.weaponDamage);
            }

            if (applyWeaponDamage == WeaponDamageType.MagicDamage)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.weaponMagicDamage);
            }
        }
    }
}
