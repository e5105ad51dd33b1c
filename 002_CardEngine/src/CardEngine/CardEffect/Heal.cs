/*
 * Heals living characters on the cells of a configurable effect range, centred either on the card
 * user or on each selected target in turn. Unless full life is restored, the heal amount is
 * evaluated once and published to the preview as a green description argument. Each centre then
 * goes through ApplyHeal. ApplyHeal computes that centre's range into a pooled node list, heals
 * the characters found there, and adds the nodes to the range preview.
 */
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine.Pool;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class Heal : CardEffectBase, IMonsterEffect
    {
        /// <summary>
        /// ApplyHeal checks these flags in order: addToBaseValue wins over restoreFullLife, and
        /// plain Heal is used only when both are off. With both set, the amount expression is
        /// skipped, so heal stays 0 and AddToBaseValue(0) is called.
        /// </summary>
        [SerializeField] bool addToBaseValue = false;
        [SerializeField] bool restoreFullLife = false;
        [SerializeField] bool applyToCardUser = false;
        [SerializeField] private ExpressionEngine.IntExpression<CardEffectExpressionContext> healAmountExpression = new ExpressionEngine.IntExpression<CardEffectExpressionContext>();
        [SerializeField] EffectRange effectRange;

        [SerializeField] private string descriptionToken = "heal";

        public override bool SupportPreview => true;

        protected override void OnApplyEffectImmediate(CardEffectContext effectContext, PreviewContext previewContext)
        {
            int heal = 0;
            if (!restoreFullLife)
            {
                heal = healAmountExpression.Evaluate(() => new CardEffectExpressionContext(effectContext));
                previewContext?.SetSmartStringArg<string>(descriptionToken, $"<color=green>{heal}</color>");
            }

            effectRange.PrepareSmartStringArgs(effectContext, previewContext);
            
            // applyToCardUser takes effect only when a card user exists; otherwise the selected
            // targets are used, and with no targets nothing is healed.
            if (applyToCardUser && effectContext.CardUser != null)
            {
                ApplyHeal(effectContext, previewContext, new Target(effectContext.CardUser), heal);
            }
            else if(effectContext.targets != null)
            {
                foreach (var target in effectContext.targets.targets)
                {
                    ApplyHeal(effectContext, previewContext, target, heal);
                }
            }
        }

        private void ApplyHeal(CardEffectContext effectContext, PreviewContext previewContext, Target target, int heal)
        {
            using PooledObject<List<NavigationNode>> _ = CollectionPool<List<NavigationNode>, NavigationNode>.Get(out var effectRangeNodes);

            // The list comes from a pool, so it is emptied before ComputeEffectRange appends into
            // it.
            effectRangeNodes.Clear();
            effectRange.ComputeEffectRange(effectContext, target, effectRangeNodes);

            foreach (var node in effectRangeNodes)
            {
                // Only anchors whose life component is not dead are affected. A character inside
                // the ranges of two targets is healed once per target, because each call works
                // independently.
                foreach (var targetCharacter in node.FindAnchorsWithComponent<BaseLifeComponent>(lifeComponent => !lifeComponent.IsDead()))
                {
                    if (addToBaseValue)
                    {
                        targetCharacter.AddToBaseValue(heal);
                    }
                    else if (restoreFullLife)
                    {
                        targetCharacter.RestoreFullLife();
                    }
                    else
                    {
                        targetCharacter.Heal(heal);
                    }
                }
            }

            // The range is added to the preview even when no living character stood on it.
            previewContext?.AddRangePreview(effectRangeNodes);
        }
    }
}
