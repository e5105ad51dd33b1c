/*
 * Computes new damage from a float expression evaluated in a target expression context. The
 * expression sees both the effect and the specific target, plus the incoming damage as Value.
 */
using System;
using ExpressionEngine;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    [Serializable]
    internal class TargetDamageExpressionModifier : DamageModifierBase, ITargetDamageModifier
    {
        private class MyExpressionContext : CardTargetExpressionContext
        {
            public MyExpressionContext(CardEffectContextBase context, Target target) : base(context, target)
            {
            }

            public float Value { get; set; }
        }

        [SerializeField] private FloatExpression<MyExpressionContext> damage = new FloatExpression<MyExpressionContext>();

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            // A fresh context is built on each call, carrying this target and the damage value
            // that reaches this modifier.
            return this.damage.Evaluate(new ContextAllocator<MyExpressionContext>(() => new MyExpressionContext(effectContext, target) {Value = damage}));
        }
    }
}
