/*
 * Selects at most one card: the card instance an expression evaluates to in the current effect
 * context, kept only if it passes the optional filter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using UnityEngine;
using UnityEngine.Localization;
namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class FromExpression : CardsSelector
    {
        /// <summary>
        /// Closes the generic value expression over CardInstance so it can be declared as a
        /// serialized field below.
        /// </summary>
        [Serializable]
        public class CardInstanceExpression<TContext> : ValueExpression<TContext, CardInstance> where TContext : ExpressionContextBase
        {
        }

        [SerializeField]
        private CardInstanceExpression<CardEffectExpressionContext> cardInstance = new CardInstanceExpression<CardEffectExpressionContext>();

        public override UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter, List<CardInstance> selectedCards = null,
            List<CardInstance> unselectedCards = null, CancellationToken cancellationToken = default)
        {
            CardInstance card = cardInstance.Evaluate(new ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
            // A null result selects nothing. selectedCards is appended to without being cleared,
            // and unselectedCards is never filled.
            if (card != null)
            {
                if (filter == null || filter(card))
                {
                    selectedCards?.Add(card);
                }
            }

            return UniTask.CompletedTask;
        }
    }
}
