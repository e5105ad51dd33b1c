/*
 * Evaluates a float expression and stores the result on the effect's blackboard under valueName,
 * optionally also as a smart string argument for previews.
 */
using System;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using Sirenix.OdinInspector;
using EVROLIN;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class WriteBlackBoardValue :
        CardEffectBase, IActiveDiscardEffect, IMonsterEffect
    {
        [SerializeField] private string valueName = "Value";

        [SerializeField]
        private bool addSmartStringToken;

        [SerializeField]
        private FloatExpression<CardEffect.CardEffectExpressionContext> value;

        public override bool SupportPreview => true;

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            // The factory builds the expression context from effectContext.
            float targetValue = value.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new(effectContext)));
            
            if (addSmartStringToken)
            {
                // Skipped when there is no preview context; the blackboard write below happens
                // either way.
                previewContext?.SetSmartStringArg(valueName, targetValue);
            }

            effectContext.AddValueToBlackBoard(valueName, targetValue);
        }
    }
}
