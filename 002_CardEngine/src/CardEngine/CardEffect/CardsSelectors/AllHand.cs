/*
 * Selects every hand card that passes the optional filter. It works synchronously and returns an
 * already completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class AllHand : CardsSelector
    {

        public override UniTask SelectCards(CardEffectContext effectContext, Predicate<CardInstance> filter, List<CardInstance> selectedCards = null,
            List<CardInstance> unselectedCards = null, CancellationToken cancellationToken = default)
        {
            foreach (CardInstance cardInstance in effectContext.CardsManager.EnumerateCardInHands())
            {
                if (filter == null || filter(cardInstance))
                {
                    // selectedCards is appended to without being cleared, and unselectedCards is
                    // never filled, not even with rejected cards. A null list just discards the
                    // results.
                    selectedCards?.Add(cardInstance);
                }
            }

            return UniTask.CompletedTask;
        }
    }
}
