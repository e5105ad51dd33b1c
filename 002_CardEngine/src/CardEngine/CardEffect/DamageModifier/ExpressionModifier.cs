/*
 * Computes new damage from a float expression whose context also exposes the incoming damage as
 * Value.
 */
using System;
using ExpressionEngine;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    [Serializable]
    internal class ExpressionModifier : DamageModifierBase, IBaseDamageModifier
    {
        /// <summary>
        /// Extends the effect expression context only to carry Value. For example, an expression
        /// that doubles Value turns 10 damage into 20.
        /// </summary>
        private class MyExpressionContext : CardEffectExpressionContext
        {
            public MyExpressionContext(CardEffectContext context) : base(context)
            {
            }

            public float Value { get; set; }
        }

        [SerializeField] private FloatExpression<MyExpressionContext> damage = new FloatExpression<MyExpressionContext>();

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            return this.damage.Evaluate(new ContextAllocator<MyExpressionContext>(() => new MyExpressionContext(effectContext) {Value = damage}));
        }
    }
}
