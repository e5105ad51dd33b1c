/*
 * Base for damage modifiers. Apply checks every configured condition in order and, only if all of
 * them pass, hands the damage to the subclass's OnApply; otherwise the damage comes back
 * unchanged. SerializeReference lets one list hold different condition subclasses.
 */
using System;
using System.Collections.Generic;
using CardEngine.CardCondition;
using CardEngine.CardTarget;
using Helpers;
using UnityEngine;
namespace CardEngine.CardEffect.DamageModifier
{
    [Serializable]
    internal abstract class DamageModifierBase
    {
        [SerializeReference]
        private List<BaseCondition> conditions = new List<BaseCondition>();

        /// <summary>
        /// Set through SetConditionType and read only by GetTargetConditionClasses; Apply does not
        /// consult it.
        /// </summary>
        private Type conditionType;

        protected abstract float OnApply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target);

        private IEnumerable<Type> GetTargetConditionClasses()
        {
            return Class.GetDerivedClass(conditionType);
        }

        public void SetConditionType<T>()
        {
            conditionType = typeof(T);
        }

        public float Apply(float damage, CardEffectContext effectContext, PreviewContext previewContext, Target target)
        {
            CardTargetContext targetContext = CardTargetContext.CreateFromCardEffectContext(effectContext);
            foreach (BaseCondition condition in conditions)
            {
                bool match;
                // The effect form is tried first, so a condition that implements both interfaces
                // is judged on the effect context. A condition that implements neither always
                // fails.
                if (condition is IEffectCondition effectCondition)
                {
                    match = effectCondition.IsFullfill(effectContext);
                }
                else if (condition is ITargetCondition targetCondition)
                {
                    match = targetCondition.IsFullfillForTarget(targetContext, target);
                }
                else
                {
                    match = false;
                }

                if (!match)
                {
                    // The target context is released on both exits, including the early one on the
                    // first failed condition.
                    CardTargetContext.ReleaseContext(targetContext);
                    return damage;
                }
            }

            CardTargetContext.ReleaseContext(targetContext);
            return OnApply(damage, effectContext, previewContext, target);
        }

        public virtual void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext)
        {
        }
    }
}
