/*
 * When its conditions pass, replaces the incoming damage outright with a float expression
 * evaluated in the effect context. The incoming damage value is not passed to the expression.
 */
using ExpressionEngine;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    using System;
    [Serializable]
    internal class BaseDamageExpressionModifier : DamageModifierBase
    {
        [SerializeField] private FloatExpression<CardEffectExpressionContext> damage = new FloatExpression<CardEffectExpressionContext>();

        protected override float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            return this.damage.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
        }
    }
}
