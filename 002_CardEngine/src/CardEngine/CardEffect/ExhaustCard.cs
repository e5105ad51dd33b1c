/*
 * Exhausts cards in one of three modes: the played card itself, every other card in hand, or a set
 * number of copies of one descriptor taken from hand. Nothing happens without a cards manager and
 * card logic. Only the descriptor mode feeds the preview text, with that card's name.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using EVROLIN.GameUI;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Localization;
using System.Threading;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class ExhaustCard : CardEffectBase, IActiveDiscardEffect
    {
        enum ExhaustType
        {
            Self,
            AllHand,
            FromHand
        }
        [SerializeField] ExhaustType exhaustType = ExhaustType.FromHand;
        [SerializeField] int numberOfCopies = 1;
        [SerializeField] CardDescriptor card;
        [SerializeField] private string cardNameToken = "cardName";
        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext = null, CancellationToken cancellationToken = default)
        {
            
            if(effectContext.CardsManager != null && effectContext.cardLogic != null)
            {
                if(exhaustType == ExhaustType.Self)
                {
                    // The exhaust is awaited, so the effect ends only after it completes.
                    await effectContext.CardsManager.ExhaustCard(effectContext.cardLogic.CardInstance, false);
                }
                else if(exhaustType == ExhaustType.AllHand)
                {
                    List<CardInstance> cards = new List<CardInstance>();
                    // Hand cards are copied into a list first because exhausting changes the hand
                    // that the enumeration reads; the played card is left out.
                    foreach (CardInstance cardInstance in effectContext.CardsManager.EnumerateCardInHands())
                    {
                        if (cardInstance != effectContext.cardLogic.CardInstance)
                        {
                            cards.Add(cardInstance);
                        }
                    }
                    foreach(CardInstance cardInstance in cards)
                    {
                        await effectContext.CardsManager.ExhaustCard(cardInstance, false);
                    }
                }
                else
                {
                    // Each call is awaited before the next, numberOfCopies calls in all; with 2,
                    // the manager is asked twice for that card.
                    for(int i = 0; i < numberOfCopies; ++i)
                    {
                        await effectContext.CardsManager.ExhaustCardFromHand(card);
                    }
                }
            }

            
        }

        public override void OnPrepareSmartString(CardEffectContext effectContext, PreviewContext previewContext, bool effectApplied)
        {
            if (exhaustType == ExhaustType.FromHand)
            {
                // Reads card.CardName, so this mode needs card to be set.
                previewContext.SetSmartStringArg(cardNameToken, card.CardName);
            }
        }
    }
}
