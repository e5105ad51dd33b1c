/*
 * Card and monster effect that raises weapon damage when applied, also in preview. One
 * expression's result is added to the context's shared extraWeaponDamage. Then, only if the
 * context has targets, a second expression is evaluated for each target, and its result is added
 * as that target character's extra damage.
 */
using UnityEngine;
using ExpressionEngine;

namespace CardEngine.CardEffect {
    [System.Serializable]
    public class AddExtraWeaponDamage : CardEffectBase, IActiveDiscardEffect, IMonsterEffect {
        [SerializeField] IntExpression<CardEffectExpressionContext> extraDamage;

        [SerializeField] IntExpression<CardTargetExpressionContext> extraDamagePerTarget = new();

        protected override bool DetectUsage() => true;
        public override bool SupportPreview => true;

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext) {
            // 1. 基础额外伤害
            int baseExtraDamage = extraDamage.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
            effectContext.extraWeaponDamage += baseExtraDamage;
            // 2. 针对每个目标的额外伤害
            if (effectContext.HasTargets()) {
                foreach (var target in effectContext.targets.targets) {
                    // The allocator is bound to this loop's target, so the per-target expression
                    // can yield a different amount for each target.
                    int perTargetExtraDamage = extraDamagePerTarget.Evaluate(new ContextAllocator<CardTargetExpressionContext>(() => new CardTargetExpressionContext(effectContext, target)));
                    effectContext.AddExtraDamage(target.character, perTargetExtraDamage);
                }
            }
        }
    }
}
