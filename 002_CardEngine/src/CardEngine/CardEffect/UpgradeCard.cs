/*
 * Raises cards by one upgrade level with a configured lifespan: the playing card itself when no
 * selector is set, otherwise every card the selector returns. The selector's filter drops cards
 * already at their maximum level and, when self-upgrade is off, the playing card.
 */
using CardEngine.CardEffect.CardsSelectors;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using Helpers;
using EVROLIN.GameUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class UpgradeCard : CardEffectBase, IActiveDiscardEffect
    {
        [SerializeReference] private CardsSelector cardSelector;
        [SerializeField] private bool canUpgradeSelf = true;
        [SerializeField] LifeSpan lifeSpanType = LifeSpan.NumberOfBattles;
        [SerializeField] int lifeSpan = 1;

        IEnumerable<Type> GetCardsSelectorClasses()
        {
            return Class.GetDerivedClass<CardsSelector>();
        }
        public override bool SupportPreview => false;

        protected override IEnumerator OnApplyEffectCoroutine(CardEffectContext effectContext)
        {
            if(cardSelector == null)
            {
                // Without a selector, no max-level check runs and the playing card is upgraded
                // directly.
                effectContext.CardInstance.UpgradeCard(1, lifeSpanType, lifeSpan);
            }
            else
            {
                List<CardInstance> selectedCards = new List<CardInstance>();
                yield return cardSelector.SelectCards(effectContext, (cardInstance) => { return (canUpgradeSelf || cardInstance != effectContext.CardInstance) && !cardInstance.HasReachMaxUpgradeLevel(); }, selectedCards).ToCoroutine();
                foreach (var cardInstance in selectedCards)
                {
                    // Each selected card gets one level with lifeSpanType and lifeSpan, by default
                    // one battle.
                    cardInstance.UpgradeCard(1, lifeSpanType, lifeSpan);
                }
            }
        }

        public override void OnPrepareSmartString(CardEffectContext context, PreviewContext previewContext, bool effectApplied)
        {
            // Preview text comes from the selector; with none set, nothing is added.
            cardSelector?.PrepareSmartStringArgs(context, previewContext);
        }

    }
}
