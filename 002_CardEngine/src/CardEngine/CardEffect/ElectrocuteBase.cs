/*
 * Electric attack card effects. The base class first puts the user's weapon or magic damage into
 * the preview text, then hands control to the subclass's DoApplyEffect. ComputeBaseDamage adds the
 * damage expression to that optional weapon or magic stat. ElectrocuteTargetCell evaluates a range
 * and computes the base damage once. It then awaits DamagePropagationManager.ElectrocuteFromCell
 * for each target in turn and finally publishes the damage and the largest conductor-adjusted
 * range as preview arguments.
 */
namespace CardEngine.CardEffect {
    using Cysharp.Threading.Tasks;
    using ExpressionEngine;
    using GameUI;
    using System.Threading;
    using UnityEngine;


    [System.Serializable]
    internal abstract class ElectrocuteBase : CardEffectBase, IMonsterEffect {
        /// <summary>
        /// Chooses which card-user stat ComputeBaseDamage adds and which value is shown under
        /// weaponDamageToken; None adds and shows nothing.
        /// </summary>
        protected enum WeaponDamageType { None, WeaponDamage, MagicDamage }

        public override bool SupportPreview => true;

        [SerializeField] protected WeaponDamageType applyWeaponDamage;
        [SerializeField] IntExpression<CardEffectExpressionContext> damageExpression = new(0);
        /// <summary>
        /// Name of the smart-string argument that receives the coloured weapon or magic damage
        /// value in the preview text.
        /// </summary>
        [SerializeField] string weaponDamageToken = "weapon_damage";

        /// <summary>
        /// Not read here; subclasses pass it to ElectrocuteFromCell to select which characters the
        /// electricity can reach.
        /// </summary>
        [SerializeField] protected EVROLIN.CharacterFilter characterFilter = EVROLIN.CharacterFilter.All;

        public override bool IsAttackEffect() { return true; }

        /// <summary>
        /// The weapon-damage argument is set before the subclass runs, and only when there is a
        /// card user; with no user or with None, the token stays unset. The null-conditional means
        /// nothing is written outside a preview.
        /// </summary>
        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default) {
            if (effectContext.CardUser != null) {
                if (applyWeaponDamage == WeaponDamageType.WeaponDamage) { previewContext?.SetSmartStringArg(weaponDamageToken, $"<color=red>{effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter)}</color>"); }
                else if (applyWeaponDamage == WeaponDamageType.MagicDamage) { previewContext?.SetSmartStringArg(weaponDamageToken, $"<color=red>{effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter)}</color>"); }
            }

            await DoApplyEffect(effectContext, previewContext, cancellationToken);
        }
        protected abstract UniTask DoApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default);

        /// <summary>
        /// Example: the expression evaluates to 3 and the type is WeaponDamage with weapon damage
        /// 5, so the result is 8. Any type other than None reads CardUser, so callers must make
        /// sure it is non-null, as ElectrocuteTargetCell does. The expression context is supplied
        /// through an allocator callback rather than built up front.
        /// </summary>
        protected int ComputeBaseDamage(CardEffectContext effectContext) {
            int baseDamage = this.damageExpression.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => { return new CardEffectExpressionContext(effectContext); }));

            if (applyWeaponDamage == WeaponDamageType.WeaponDamage) { baseDamage += effectContext.CardUser.GetWeaponDamage(effectContext.WeaponFilter); }
            if (applyWeaponDamage == WeaponDamageType.MagicDamage) { baseDamage += effectContext.CardUser.GetWeaponMagicDamage(effectContext.WeaponFilter); }

            return baseDamage;
        }

        /// <summary>
        /// The electric damage help entry is always added; a weapon or magic damage entry is added
        /// only when that stat feeds into the damage.
        /// </summary>
        protected override void OnCollectHelpData(EVROLIN.GameUI.HelpDataCollection helpDatas) {
            GlobalSettings.HelpSettings.CollectHelpData(EVROLIN.DamageType.Electric, helpDatas);

            if (applyWeaponDamage == WeaponDamageType.WeaponDamage) { helpDatas.Add(GlobalSettings.HelpSettings.weaponDamage); }
            if (applyWeaponDamage == WeaponDamageType.MagicDamage) { helpDatas.Add(GlobalSettings.HelpSettings.weaponMagicDamage); }
        }
    }


    [System.Serializable]
    internal class ElectrocuteTargetCell : ElectrocuteBase {
        /// <summary>
        /// A value of 0 is passed through unchanged to propagation but is shown as the battle's
        /// propagation distance in the text.
        /// </summary>
        [SerializeField] private IntExpression<CardEffectExpressionContext> electrocutionRange = new(0);
        [SerializeField] private string rangeToken = "range";
        [SerializeField] private string descriptionToken = "damage";

        protected override async UniTask DoApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default) {

            int range = electrocutionRange.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => { return new CardEffectExpressionContext(effectContext); }));

            // A range of 0 stands for the battle's propagation distance in the text shown (0 with no
            // battle), while the raw 0 is what is passed to ElectrocuteFromCell.
            int smartStringRange = range == 0 ? effectContext.DamagePropagationManager?.ElectricityPropagationDistance ?? 0 : range;
            // Starts at the displayed base range and is raised by each target's conductor-adjusted
            // range, so the text shows the largest reach among the targets.
            int biggestSmartStringRange = smartStringRange;

            // A weapon or magic damage type needs a card user because ComputeBaseDamage reads its
            // weapon; without one, no damage is dealt and no damage token is set, though the range
            // token below is still written.
            if (applyWeaponDamage == WeaponDamageType.None || effectContext.CardUser != null) {
                int baseDamage = ComputeBaseDamage(effectContext);

                if (effectContext.HasTargets()) {
                    foreach (var target in effectContext.targets.targets) {
                        // Each target gets its own propagation origin from the manager.
                        var propagationOrigin = effectContext.DamagePropagationManager.GetElectricityOrigin(target);

                        // The conductor modifier only changes the displayed range; the unmodified
                        // range is what goes to ElectrocuteFromCell. Example: a display range of 2
                        // that the modifier turns into 3 raises the biggest range to 3.
                        int adjustedRangeForSmartStrings = EVROLIN.DamagePropagationManagerBase.ApplyConductorModifier(target.character, smartStringRange);
                        if (adjustedRangeForSmartStrings > biggestSmartStringRange) {
                            biggestSmartStringRange = adjustedRangeForSmartStrings;
                        }

                        // We must await here otherwise the execution of the card will be done before the damage are applied.
                        await effectContext.DamagePropagationManager.ElectrocuteFromCell(
                            target.cell, 
                            propagationOrigin, 
                            baseDamage, 
                            range, 
                            characterFilter, 
                            effectContext.characterDamaged,
                            effectContext, // Used in the effect computation (in expressions)
                            previewContext, // Used in the visual api
                            cancellationToken); 
                    }
                }

                // Set once after all targets are processed, and it shows the base damage before
                // any propagation.
                previewContext?.SetSmartStringArg(descriptionToken, $"<color=red>{baseDamage}</color>");
            }

            // An empty rangeToken turns off the range argument.
            if (previewContext != null && !string.IsNullOrEmpty(rangeToken)) {
                previewContext.SetSmartStringArg(rangeToken, biggestSmartStringRange);
            }
        }
    }
}
