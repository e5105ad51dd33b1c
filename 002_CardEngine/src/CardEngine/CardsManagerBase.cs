using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    /// <summary>
    /// The piles of a battle, the hand, the draw pile (Deck) and the discard pile, and the moves
    /// of cards between them. CardsManager moves the real cards; PreviewCardsManager only
    /// simulates the moves.
    /// </summary>
    public abstract class CardsManagerBase : MonoBehaviour
    {
        [SerializeField] private int maxCardsInHand = 10;

        public abstract CardInstance CardInstanceBeingPlayed { get; }

        public abstract CardInstance AddCard(DeckID deckID, CardDescriptor cardDescriptor, CardDestination destination, CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false);

        public abstract CardInstance AddCardCopy(DeckID deckID, CardInstance originalCardInstance,
            CardDestination destination,
            CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false);

        public abstract UniTask DiscardCard(CardInstance cardInstance, DiscardType discardType, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Draws from the top of the draw pile, only cards of deckID when one is given, only copies
        /// of drawSpecificCard when one is given. A drawn card goes to the discard pile when the
        /// hand is full.
        /// </summary>
        public abstract UniTask DrawCards(int cardToDraw = 1, DeckID deckID = default,
            CardDescriptor drawSpecificCard = null,
            bool drawOnlyFromDrawStack = false,
            System.Action<CardInstance> onCardDrawn = null
            , CancellationToken cancellationToken = new CancellationToken());

        public abstract UniTask ExhaustCard(CardInstance cardInstance, bool showcaseExhaust = false, CancellationToken cancellationToken = new CancellationToken());

        public abstract IEnumerable<CardInstance> EnumerateCardInHands();

        /// <summary>
        /// The draw pile, from its top.
        /// </summary>
        public abstract IEnumerable<CardInstance> EnumerateCardInDeck();

        public abstract IEnumerable<CardInstance> EnumerateCardInDiscard();

        /// <summary>
        /// Asks the player to choose between minCount and maxCount of the cards; onSelectionDone
        /// gets the chosen cards and the others.
        /// </summary>
        public abstract void RequestCardsSelection(List<CardInstance> cards, int minCount, int maxCount, LocalizedString description,
            System.Action<List<CardInstance>, List<CardInstance>> onSelectionDone = null,
            bool restoreSelectedCardsStack = true, bool restoreUnselectedCardsStack = true);

        /// <summary>
        /// Shuffles the discard pile back into the draw pile; false when there was nothing to
        /// shuffle.
        /// </summary>
        public abstract bool ShuffleDiscardPile();

        public int CountCardsInHand(CardDescriptor card = null, DeckID deckId = default)
        {
            return CountCards(EnumerateCardInHands(), card, deckId);
        }

        public int CountCardsInDeck(CardDescriptor card = null, DeckID deckId = default)
        {
            return CountCards(EnumerateCardInDeck(), card, deckId);
        }

        public int CountCardsInDiscard(CardDescriptor card = null, DeckID deckId = default)
        {
            return CountCards(EnumerateCardInDiscard(), card, deckId);
        }

        /// <summary>
        /// Counts the copies of card (any card when null) of deckId (any deck when default).
        /// </summary>
        private static int CountCards(IEnumerable<CardInstance> cards, CardDescriptor card, DeckID deckId)
        {
            int count = 0;
            foreach (CardInstance cardInstance in cards)
            {
                if ((card == null || cardInstance.CardDescriptor == card) && (deckId == default || cardInstance.DeckId == deckId))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Exhausts one copy of the card from the hand, if the hand has one.
        /// </summary>
        public async UniTask ExhaustCardFromHand(CardDescriptor cardDescriptor)
        {
            foreach (CardInstance cardInstance in EnumerateCardInHands())
            {
                if (cardInstance.CardDescriptor == cardDescriptor)
                {
                    await ExhaustCard(cardInstance);
                    return;
                }
            }
        }

        /// <summary>
        /// Brings the card to the middle of the screen.
        /// </summary>
        public virtual void RequestRecenterCard(CardInstance cardInstance)
        {
        }

        public bool IsHandFull()
        {
            return CountCardsInHand() >= maxCardsInHand;
        }

        public async UniTask DiscardEphemeralCardsInHand(CancellationToken cancellationToken)
        {
            foreach (CardInstance cardInstance in new List<CardInstance>(EnumerateCardInHands()))
            {
                if (cardInstance.Ephemeral)
                {
                    await DiscardCard(cardInstance, DiscardType.Normal, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Discards every card in hand but the cards to keep.
        /// </summary>
        public async UniTask DiscardHand(List<CardInstance> cardsToKeep, CancellationToken cancellationToken = new CancellationToken())
        {
            foreach (CardInstance cardInstance in new List<CardInstance>(EnumerateCardInHands()))
            {
                if (!cardsToKeep.Contains(cardInstance))
                {
                    await DiscardCard(cardInstance, DiscardType.Normal, cancellationToken);
                }
            }
        }
    }
}
