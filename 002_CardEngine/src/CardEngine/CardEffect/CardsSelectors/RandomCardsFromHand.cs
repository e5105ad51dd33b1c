/*
 * Picks a random subset of the filtered hand cards without repeats. The count comes from an
 * expression. Each pick takes a random index from the remaining pool and removes that card, and
 * whatever is left becomes the unselected list. It runs synchronously and returns a completed
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using UnityEngine;
using UnityEngine.Pool;
namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class RandomCardsFromHand : CardsSelector
    {
        [SerializeField]
        private IntExpression<CardEffectExpressionContext> cardCount = new IntExpression<CardEffectExpressionContext>(1);

        /// <summary>
        /// Smart-string token that receives the evaluated card count in previews; null or empty
        /// leaves it unset.
        /// </summary>
        [SerializeField] private string cardCountToken;

        public override UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter, List<CardInstance> selectedCards = null,
            List<CardInstance> unselectedCards = null, CancellationToken cancellationToken = default)
        {
            using (ListPool<CardInstance>.Get(out List<CardInstance> availableCards))
            {
                foreach (CardInstance cardInstance in effectContext.CardsManager.EnumerateCardInHands())
                {
                    if (filter == null || filter(cardInstance))
                    {
                        availableCards.Add(cardInstance);
                    }
                }

                // selectedCards is cleared even when no hand card passes the filter.
                selectedCards?.Clear();

                if (availableCards.Count > 0)
                {
                    int cardToSelect = cardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));

                    // Stops at the requested count or when the pool runs dry. Asking for 3 with 2
                    // candidates selects both; a count of 0 or less selects none and sends every
                    // candidate to unselectedCards.
                    for (int selectedCount = 0; selectedCount < cardToSelect && availableCards.Count > 0; selectedCount++)
                    {
                        // Random.Range with int arguments excludes the upper bound, so the index
                        // always stays inside the list.
                        int selectedIndex = UnityEngine.Random.Range(0, availableCards.Count);
                        selectedCards?.Add(availableCards[selectedIndex]);
                        availableCards.RemoveAt(selectedIndex);
                    }

                    if (unselectedCards != null)
                    {
                        unselectedCards.AddRange(availableCards);
                    }
                }
            }

            return UniTask.CompletedTask;
        }

        public override void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if (previewContext != null && previewContext.PrepareSmartStringArgs && cardCountToken != null && cardCountToken.Length > 0)
            {
                int count = cardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
                previewContext.SetSmartStringArg(cardCountToken, count);
            }
        }
    }
}
