/*
 * Simulates card moves for previews without changing the real piles. Pile views start from the
 * real battle CardsManager's hand, deck and discard, overlaid with cardsChange, which records a
 * destination per card id. Cards added during a simulation are created in the DecksManager as
 * preview instances and listed in previewCards. Sync removes those instances and clears both
 * collections, so it must run before each new simulation. Only discarding, exhausting, adding and
 * drawing a named card are simulated; several other requests throw NotImplementedException.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using CardEngine.CardEffect;
using EVROLIN;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    public class PreviewCardsManager : CardsManagerBase
    {
        private CardsManager originalCardsManager;
        private DecksManager decksManager;

        private HashSet<CardInstanceId> previewCards = new HashSet<CardInstanceId>();
        /// <summary>
        /// Invalid marks an exhausted card: MoveCard refuses to change it and no pile view lists
        /// it.
        /// </summary>
        private Dictionary<CardInstanceId, CardDestination> cardsChange = new Dictionary<CardInstanceId, CardDestination>();
        
        
        /// <summary>
        /// Always null, since the simulation has no card being played.
        /// </summary>
        public override CardInstance CardInstanceBeingPlayed => null;
        
        
        private void Awake()
        {
            // Requires the battle and decks managers to be registered with GameManagers before
            // this Awake runs.
            originalCardsManager = GameManagers.GetManager<Battle.BattleManager>().CardsManager;
            decksManager = GameManagers.GetManager<DecksManager>();
        }
        
        /// <summary>
        /// Drops every preview-only card and every recorded move, so the next simulation starts
        /// from the real card state again, and puts the preview battle's characters back as the
        /// battle's stand. The previewConfig argument is not read here.
        /// </summary>
        public void Sync(GameplayAttributes.PreviewConfig previewConfig)
        {
            GetComponent<Battle.PreviewBattleManager>().Sync();
            foreach (var previewCard in previewCards)
            {
                decksManager.RemoveCard(previewCard);
            }
            
            previewCards.Clear();
            cardsChange.Clear();
            
        }

        public override CardInstance AddCard(DeckID deckID, CardDescriptor cardDescriptor, CardDestination destination, CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false)
        {
            // The cardType argument and the animation flags are ignored, and every added card is a
            // PreviewCard instance. As the new card lies in no real pile, it is visible only
            // through its entry in cardsChange.
            var instance = decksManager.AddCardToDeck(deckID, cardDescriptor, CardInstanceType.PreviewCard);
            previewCards.Add(instance.CardInstanceId);
            cardsChange.Add(instance.CardInstanceId, destination);
            return instance;
        }
        public override CardInstance AddCardCopy(DeckID deckID, CardInstance originalCardInstance,
            CardDestination destination,
            CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false)
        {
            // Same as AddCard, with the copy made from originalCardInstance.
            var instance = decksManager.AddCardCopyToDeck(deckID, originalCardInstance, CardInstanceType.PreviewCard);
            previewCards.Add(instance.CardInstanceId);
            cardsChange.Add(instance.CardInstanceId, destination);
            return instance;
        }

        public override UniTask DiscardCard(CardInstance cardInstance, DiscardType discardType, CancellationToken cancellationToken = new CancellationToken())
        {
            // Only records the move and completes at once, with no animation.
            MoveCard(cardInstance.CardInstanceId, CardDestination.Discard);
            return UniTask.CompletedTask;
        }

        public override UniTask DrawCards(int cardToDraw = 1, DeckID deckID = default,
            CardDescriptor drawSpecificCard = null,
            bool drawOnlyFromDrawStack = false,
            System.Action<CardInstance> onCardDrawn = null
            , CancellationToken cancellationToken = new CancellationToken())
        {
            // Only draws of a named descriptor are simulated; a callback, or a draw without
            // drawSpecificCard, throws.
            if (onCardDrawn != null)
            {
                throw new System.NotImplementedException("onCardDrawn is not supported in preview mode.");
            }
            
            if (drawSpecificCard != null)
            {
                // Matches are taken from the deck first and then, unless drawOnlyFromDrawStack is
                // set, from the discard. With cardToDraw 2, one match in the deck and one in the
                // discard, the deck card moves, cardToDraw drops to 1, and the discard loop moves
                // the second card. A value of 0 or less moves nothing.
                if (cardToDraw > 0)
                {
                    // The deck view already includes earlier simulated moves, so a card drawn once
                    // is not found here a second time. It is copied first, as MoveCard writes the
                    // cardsChange it reads.
                    foreach (var cardInstance in new List<CardInstance>(EnumerateCardInDeck()))
                    {
                        if (cardInstance.CardDescriptor == drawSpecificCard)
                        {
                            // A drawn card goes to the discard instead of the hand when IsHandFull
                            // reports a full hand.
                            MoveCard(cardInstance.CardInstanceId, IsHandFull() ?  CardDestination.Discard : CardDestination.Hand);
                            if (--cardToDraw <= 0)
                            {
                                break;
                            }
                        }
                    }
                }

                if (!drawOnlyFromDrawStack && cardToDraw > 0)
                {
                    foreach (var cardInstance in new List<CardInstance>(EnumerateCardInDiscard()))
                    {
                        if (cardInstance.CardDescriptor == drawSpecificCard)
                        {
                            MoveCard(cardInstance.CardInstanceId, IsHandFull() ?  CardDestination.Discard : CardDestination.Hand);
                            if (--cardToDraw <= 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                throw new System.NotImplementedException();
            }
            return UniTask.CompletedTask;
        }

        public override UniTask ExhaustCard(CardInstance cardInstance, bool showcaseExhaust = false, CancellationToken cancellationToken = new CancellationToken())
        {
            // Invalid is not a pile that any view lists, so the card drops out of hand, deck and
            // discard.
            MoveCard(cardInstance.CardInstanceId, CardDestination.Invalid);
            return UniTask.CompletedTask;
        }

        private void MoveCard(CardInstanceId cardInstanceId, CardDestination newDestination)
        {
            // The first move of a card adds its record and later moves overwrite it, except for an
            // exhausted card, which is logged and left as it is.
            if(cardsChange.TryGetValue(cardInstanceId, out var oldDestination))
            {
                if (oldDestination == CardDestination.Invalid)
                {
                    Debug.LogError($"You are trying to manipulated an exhausted Card {cardInstanceId}.");
                    return;
                }
                cardsChange[cardInstanceId] = newDestination;
            }
            else
            {
                cardsChange.Add(cardInstanceId, newDestination);
            }
        }

        /// <summary>
        /// Lazily yields the real pile's cards that have no recorded move, then every recorded card
        /// whose destination is sourceType, looked up in the DecksManager. Moved and preview cards
        /// therefore come after the unmoved ones. Because it is lazy, cardsChange must not change
        /// while it is being enumerated.
        /// </summary>
        private IEnumerable<CardInstance> EnumerateCard(IEnumerable<CardInstance> source,
            CardDestination sourceType)
        {
            foreach (var cardInstance in source)
            {
                // A card with a recorded destination is left to the second loop.
                if(!cardsChange.ContainsKey(cardInstance.CardInstanceId))
                {
                    yield return cardInstance;
                }
            }
            
            foreach(var (cardId, location) in cardsChange)
            {
                if(location == sourceType)
                {
                    yield return decksManager.GetCardInstance(cardId);
                }
            }
        }
        
        public override IEnumerable<CardInstance> EnumerateCardInHands()
        {
            return EnumerateCard(originalCardsManager.EnumerateCardInHands(), CardDestination.Hand);
        }

        public override IEnumerable<CardInstance> EnumerateCardInDeck()
        {
            return EnumerateCard(originalCardsManager.EnumerateCardInDeck(), CardDestination.Deck);
        }

        public override IEnumerable<CardInstance> EnumerateCardInDiscard()
        {
            return EnumerateCard(originalCardsManager.EnumerateCardInDiscard(), CardDestination.Discard);
        }

        /// <summary>
        /// Card selection and shuffling are not simulated and throw.
        /// </summary>
        public override void RequestCardsSelection(List<CardInstance> cards, int minCount, int maxCount, LocalizedString description,
            System.Action<List<CardInstance>, List<CardInstance>> onSelectionDone = null,
            bool restoreSelectedCardsStack = true, bool restoreUnselectedCardsStack = true)
        {
            throw new System.NotImplementedException();
        }
        public override bool ShuffleDiscardPile()
        {
            throw new System.NotImplementedException();
        }
    }
}
