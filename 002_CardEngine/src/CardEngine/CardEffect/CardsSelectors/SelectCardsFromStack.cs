/*
 * Offers the player a choice among the first few cards of the draw pile or the discard pile,
 * optionally taken from the far end. The number of candidates comes from an expression. For the
 * deck, ShuffleDiscardPile may be called first when the deck holds fewer cards than that number.
 * Prompting and waiting come from CardsSelectorWithUserSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Pool;
namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class SelectCardsFromStack : CardsSelectorWithUserSelection
    {

        private enum SourceStack
        {
            Deck,
            Discard,
        }

        [SerializeField] private SourceStack sourceStack;
        [SerializeField] private bool shuffleDiscardIfNeeded = true;
        [SerializeField] private IntExpression<CardEffectExpressionContext> drawCardCount = new IntExpression<CardEffectExpressionContext>(1);
        [SerializeField] private bool reverse;

        [SerializeField] private string drawCardCountToken;

        /// <summary>
        /// Lazy iterator: the expression evaluation and any discard shuffle happen when the base
        /// class starts enumerating, not when this method is called.
        /// </summary>
        protected override IEnumerable<CardInstance> EnumerateCards(CardEffectContext effectContext)
        {
            int drawCount = drawCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
            // A count of 0 or less yields nothing, so the base class never prompts.
            if (drawCount > 0)
            {
                int cardDrawn = 0;

                if (sourceStack == SourceStack.Deck)
                {
                    if (shuffleDiscardIfNeeded)
                    {
                        if (effectContext.CardsManager.CountCardsInDeck() < drawCount)
                        {
                            effectContext.CardsManager.ShuffleDiscardPile();
                        }
                    }
                }

                IEnumerable<CardInstance> sourceEnumerated = sourceStack == SourceStack.Deck ? effectContext.CardsManager.EnumerateCardInDeck() : effectContext.CardsManager.EnumerateCardInDiscard();
                if (reverse)
                {
                    // LINQ Reverse buffers the whole source before yielding, so the last card
                    // comes out first.
                    sourceEnumerated = sourceEnumerated.Reverse();
                }

                foreach (CardInstance cardInstance in sourceEnumerated)
                {
                    cardDrawn++;

                    yield return cardInstance;

                    // The check runs after yielding, so at most drawCount cards come out. With
                    // drawCount 2 the loop stops right after the second card, without touching a
                    // third.
                    if (cardDrawn >= drawCount)
                    {
                        break;
                    }
                }
            }
        }

        public override void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext)
        {
            base.PrepareSmartStringArgs(effectContext, previewContext);

            if (previewContext != null && previewContext.PrepareSmartStringArgs && drawCardCountToken != null && drawCardCountToken.Length > 0)
            {
                int count = drawCardCount.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
                previewContext.SetSmartStringArg(drawCardCountToken, count);
            }
        }
    }
}
