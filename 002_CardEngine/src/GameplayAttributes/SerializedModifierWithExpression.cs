/*
 * Inspector-authored recipe for a ValueModifier. Evaluate runs the amount formula once against a
 * context from the given allocator, then bakes the resulting float into a new modifier.
 */
using System;
using ExpressionEngine;
using GameplayAttributes.Modifiers;
using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// A modifier described in data, whose amount is a formula evaluated when the modifier is made.
    /// </summary>
    [Serializable]
    public class SerializedModifierWithExpression<T> where T : ExpressionContextBase
    {
        [SerializeField] private AttributeDescriptor attribute;
        [SerializeField] private ValueModifier.Operation operation;
        [SerializeField] private FloatExpression<T> value = new FloatExpression<T>();
        /// <summary>
        /// These defaults make a new entry a permanent change to the current value.
        /// </summary>
        [SerializeField] private Modifier.Target target = Modifier.Target.CurrentValue;
        [SerializeField] private LifeSpan lifeSpan = LifeSpan.Permanent;
        /// <summary>
        /// Passed on as the modifier's count of battles left.
        /// </summary>
        [SerializeField] private int lifeSpanCount = 1;

        public Modifier Evaluate(ContextAllocator<T> contextAllocator)
        {
            // Each call evaluates the formula again, so separate calls can yield modifiers with
            // different amounts if the context differs.
            return new ValueModifier(attribute, value.Evaluate(contextAllocator), operation, target, lifeSpan, lifeSpanCount);
        }
    }
}
