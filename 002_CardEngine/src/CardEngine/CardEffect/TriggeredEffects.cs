using System;
using System.Collections.Generic;
using System.Threading;
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using UnityEngine;

namespace CardEngine.CardEffect
{
    /// <summary>
    /// Effects held by a character or a weapon, fired by the trigger records of one kind (a
    /// damage taken, a death, a card drawn...) when their condition holds. Their formulas read the
    /// record as Trigger.
    /// </summary>
    [Serializable]
    public abstract class TriggeredEffects : IAdditionalVariablesCollector
    {
        public const string TriggerVariableName = "Trigger";

        /// <summary>
        /// A record of the kind of trigger that fires the effects; only its type is read.
        /// </summary>
        [SerializeReference]
        private CardEffectTriggerBase trigger;

        [SerializeField]
        private BoolExpression<CardEffectExpressionContext> condition = new BoolExpression<CardEffectExpressionContext>(true);

        [SerializeReference]
        protected List<CardEffectBase> effects = new List<CardEffectBase>();

        public virtual void CollectAdditionalVariables(Dictionary<string, IAdditionalVariableInfo> additionalVariables)
        {
            additionalVariables.Add(TriggerVariableName, CreateEmptyTriggerData());
        }

        /// <summary>
        /// A new record of the kind of trigger that fires the effects, with nothing in it.
        /// </summary>
        public CardEffectTriggerBase CreateEmptyTriggerData()
        {
            return (CardEffectTriggerBase)Activator.CreateInstance(trigger.GetType());
        }

        public bool IsTriggeredBy(CardEffectTriggerBase triggerData)
        {
            return trigger != null && trigger.GetType() == triggerData.GetType();
        }

        /// <summary>
        /// Runs the effects in order when the condition holds in the context made for the trigger.
        /// </summary>
        public async UniTask ApplyEffects(CardEffectContext effectContext, CancellationToken cancellationToken = default, PreviewContext previewContext = null)
        {
            if (condition.Evaluate(() => new CardEffectExpressionContext(effectContext)))
            {
                foreach (CardEffectBase effect in effects)
                {
                    await effect.ApplyEffect(effectContext, cancellationToken, previewContext);
                }
            }
        }
    }
}
