/*
 * Discards the hand through the cards manager, passing a list that holds the played card's
 * instance, and can write how many cards were in hand to a blackboard entry. In a preview the
 * discard is skipped, but the count is still written.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using GameplayAttributes;
using UnityEngine;

using Random = UnityEngine.Random;
using EVROLIN.GameUI;
using System.Threading;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class DiscardHand : CardEffectBase, IActiveDiscardEffect
    {
        [SerializeField] private string blackBoardValueNumberOfCardDiscarded;

        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, CancellationToken cancellationToken = default)
        {

            if (effectContext.CardsManager != null)
            {
                
                // Counted before the discard, so the recorded value is the hand as it stood
                // beforehand.
                int cardDiscarded = effectContext.CardsManager.CountCardsInHand(null, default);
                
                
                if (previewContext == null)
                {
                    await effectContext.CardsManager.DiscardHand(new List<CardInstance> { effectContext.cardLogic.CardInstance });
                }

                if (blackBoardValueNumberOfCardDiscarded != null && blackBoardValueNumberOfCardDiscarded != "")
                {
                    effectContext.AddValueToBlackBoard(blackBoardValueNumberOfCardDiscarded, cardDiscarded);
                }
            }

            
        }
    }
}
