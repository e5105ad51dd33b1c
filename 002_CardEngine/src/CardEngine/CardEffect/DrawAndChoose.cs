/*
 * Lets a selector pick cards, puts each chosen card in hand and can fire on-draw triggers for it,
 * then handles the rest by the configured behavior. The selector fills two lists, chosen and not
 * chosen. Chosen cards are processed one at a time, and each card's triggers finish before the
 * next card is handled. It does not support preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CardEngine.CardEffect.CardsSelectors;
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN.GameUI;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Threading;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class DrawAndChoose : CardEffectBase, IActiveDiscardEffect, IMonsterEffect
    {
        enum UnselectedCardBehavior
        {
            /// <summary>
            /// No branch handles this value, so unselected cards stay wherever the selector left
            /// them.
            /// </summary>
            BackToOriginalStack,
            GotoDiscardStack,
            Exhausted
        }


        [SerializeField] UnselectedCardBehavior unselectedCardBehavior;
        [SerializeReference] private CardsSelector cardsSelector = new SelectCardsFromStack();
        [SerializeField] private bool triggerOnDrawEffect = true;
        #region EditorOnly
        /// <summary>
        /// Limits the selector types offered for this effect to SelectCardsFromStack.
        /// </summary>
        IEnumerable<Type> GetCardsSelectorClasses()
        {
            List<Type> acceptedClasses = new List<Type>();
            acceptedClasses.Add(typeof(SelectCardsFromStack));

            return acceptedClasses;
        }
        #endregion

        public override bool SupportPreview => false;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken)
        {

            List<CardInstance> selectedCards = new List<CardInstance>();
            List<CardInstance> unselectedCards = new List<CardInstance>();
            await cardsSelector.SelectCards(effectContext, null, selectedCards, unselectedCards, cancellationToken);
            // Assumes the context holds the concrete CardsManager; any other implementation gives
            // null here.
            CardsManager cardsManager = effectContext.CardsManager as CardsManager;
            foreach (var card in selectedCards)
            {
                cardsManager.AddCardToHand(card);
                if (triggerOnDrawEffect)
                {
                    // The trigger object comes from a pool and goes back only after all triggered
                    // effects have finished awaiting, so none of them sees a recycled object.
                    var triggerData = TriggerPool.Acquire<OnDrawCard>().Init(card, false);
                    await effectContext.BattleManager.ApplyTriggeredEffects(triggerData, effectContext, cancellationToken);
                    TriggerPool.Release<OnDrawCard>(triggerData);
                }
            }
            if (unselectedCardBehavior == UnselectedCardBehavior.Exhausted)
            {
                foreach (var card in unselectedCards)
                {
                    // Exhausted one by one, each finished before the next starts.
                    await cardsManager.ExhaustCard(card, false, cancellationToken);
                }
            }
            if (unselectedCardBehavior == UnselectedCardBehavior.GotoDiscardStack)
            {
                foreach (var card in unselectedCards)
                {
                    cardsManager.SendToDiscardPile(card);
                }
            }
        }

        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {
            // Preview text comes entirely from the selector.
            cardsSelector?.PrepareSmartStringArgs(effectContext, previewContext);
        }

        protected override void OnCollectHelpData(HelpDataCollection helpDatas)
        {
            base.OnCollectHelpData(helpDatas);
            // Exhaust help is shown only when unselected cards get exhausted.
            if (unselectedCardBehavior == UnselectedCardBehavior.Exhausted)
            {
                helpDatas.Add(GlobalSettings.HelpSettings.exhaust);
            }

        }
    }
}
