/*
 * Player-chosen selection whose candidates are the current hand cards; filtering, prompting and
 * waiting all come from CardsSelectorWithUserSelection.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Pool;
namespace CardEngine.CardEffect.CardsSelectors
{
    [Serializable]
    public class SelectCardsFromHand : CardsSelectorWithUserSelection
    {
        protected override IEnumerable<CardInstance> EnumerateCards(CardEffectContext effectContext)
        {
            return effectContext.CardsManager.EnumerateCardInHands();
        }
    }
}
