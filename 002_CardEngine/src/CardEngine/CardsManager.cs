using System.Collections.Generic;
using System.Threading;
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using EVROLIN;
using UnityEngine;
using UnityEngine.Localization;

namespace CardEngine
{
    /// <summary>
    /// The battle's piles: hand, draw pile, discard pile and exhaust pile. The draws, discards and
    /// exhausts raise their triggers through the battle manager. There is no card animation in
    /// this build: a move is done when its call returns.
    /// </summary>
    public class CardsManager : CardsManagerBase
    {
        private readonly List<CardInstance> hand = new List<CardInstance>();
        private readonly List<CardInstance> drawPile = new List<CardInstance>();
        private readonly List<CardInstance> discardPile = new List<CardInstance>();
        private readonly List<CardInstance> exhaustPile = new List<CardInstance>();

        [SerializeField] private float recenterDuration = 0.2f;

        private CardInstance cardInstanceBeingPlayed;
        private Tween recenterTween;
        /// <summary>
        /// Draws, discards and exhausts still waiting for their triggered effects.
        /// </summary>
        private int movesInProgress;

        /// <summary>
        /// The player's choice in RequestCardsSelection, given by the host: it gets the cards
        /// offered, the minimum and the maximum count, and returns the chosen cards. Without it
        /// the first minCount cards are chosen.
        /// </summary>
        public System.Func<List<CardInstance>, int, int, List<CardInstance>> CardsSelectionHandler { get; set; }

        public override CardInstance CardInstanceBeingPlayed => cardInstanceBeingPlayed;

        public Battle.BattleManager BattleManager => GameManagers.GetManager<Battle.BattleManager>();

        public CharactersManager CharactersManager => GameManagers.GetManager<CharactersManager>();

        private DecksManager DecksManager => GameManagers.GetManager<DecksManager>();

        public void SetCardInstanceBeingPlayed(CardInstance cardInstance)
        {
            cardInstanceBeingPlayed = cardInstance;
        }

        /// <summary>
        /// Puts every card of the given decks in the draw pile, shuffled.
        /// </summary>
        public void StartBattle(IEnumerable<DeckID> deckIds)
        {
            ClearPiles();
            foreach (DeckID deckId in deckIds)
            {
                drawPile.AddRange(DecksManager.EnumerateCards(deckId));
            }
            Shuffle(drawPile);
        }

        /// <summary>
        /// Empties the piles and ends the battle for the cards of the decks.
        /// </summary>
        public void EndBattle()
        {
            ClearPiles();
            DecksManager.OnBattleEnd();
        }

        private void ClearPiles()
        {
            hand.Clear();
            drawPile.Clear();
            discardPile.Clear();
            exhaustPile.Clear();
            cardInstanceBeingPlayed = null;
        }

        /// <summary>
        /// A card brought to the middle of the screen: there is no card view in this build, so
        /// the tween only stands for the move's duration.
        /// </summary>
        public override void RequestRecenterCard(CardInstance cardInstance)
        {
            recenterTween?.Kill();
            recenterTween = transform.DOScale(transform.localScale, recenterDuration).OnComplete(() => recenterTween = null);
        }

        public bool IsTweening()
        {
            return recenterTween != null;
        }

        public bool IsBusy()
        {
            return movesInProgress > 0;
        }

        public override CardInstance AddCard(DeckID deckID, CardDescriptor cardDescriptor, CardDestination destination, CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false)
        {
            CardInstance cardInstance = DecksManager.AddCardToDeck(deckID, cardDescriptor, cardType);
            PutCard(cardInstance, destination);
            return cardInstance;
        }

        public override CardInstance AddCardCopy(DeckID deckID, CardInstance originalCardInstance,
            CardDestination destination,
            CardInstanceType cardType = CardInstanceType.PermanentCard, bool playAppearanceEffect = false,
            bool showcaseCard = true, bool moveAnimation = false)
        {
            CardInstance cardInstance = DecksManager.AddCardCopyToDeck(deckID, originalCardInstance, cardType);
            PutCard(cardInstance, destination);
            return cardInstance;
        }

        /// <summary>
        /// A new card goes into the draw pile at a random place, or into the hand, to the discard
        /// pile when the hand is full.
        /// </summary>
        private void PutCard(CardInstance cardInstance, CardDestination destination)
        {
            switch (destination)
            {
                case CardDestination.Deck:
                    drawPile.Insert(Random.Range(0, drawPile.Count + 1), cardInstance);
                    break;
                case CardDestination.Discard:
                    discardPile.Add(cardInstance);
                    break;
                case CardDestination.Hand:
                    if (IsHandFull())
                    {
                        discardPile.Add(cardInstance);
                    }
                    else
                    {
                        AddCardToHand(cardInstance);
                    }
                    break;
            }
        }

        public override UniTask DrawCards(int cardToDraw = 1, DeckID deckID = default,
            CardDescriptor drawSpecificCard = null,
            bool drawOnlyFromDrawStack = false,
            System.Action<CardInstance> onCardDrawn = null
            , CancellationToken cancellationToken = new CancellationToken())
        {
            return Draw(cardToDraw, deckID, drawSpecificCard, drawOnlyFromDrawStack, false, onCardDrawn, cancellationToken);
        }

        /// <summary>
        /// The draw of the turn: its OnDrawCard triggers say so.
        /// </summary>
        public UniTask DrawCards(int cardToDraw, DeckID deckID, bool turnDraw, System.Action<CardInstance> onCardDrawn, CancellationToken cancellationToken)
        {
            return Draw(cardToDraw, deckID, null, false, turnDraw, onCardDrawn, cancellationToken);
        }

        /// <summary>
        /// When the draw pile holds no card to draw, a specific card is looked for in the discard
        /// pile, any other draw shuffles the discard pile back first; drawOnlyFromDrawStack
        /// stops the draw instead.
        /// </summary>
        private async UniTask Draw(int cardToDraw, DeckID deckID, CardDescriptor drawSpecificCard, bool drawOnlyFromDrawStack, bool turnDraw,
            System.Action<CardInstance> onCardDrawn, CancellationToken cancellationToken)
        {
            movesInProgress++;
            try
            {
                for (int i = 0; i < cardToDraw; i++)
                {
                    CardInstance cardInstance = FindCard(drawPile, deckID, drawSpecificCard);
                    if (cardInstance == null && !drawOnlyFromDrawStack)
                    {
                        if (drawSpecificCard != null)
                        {
                            cardInstance = FindCard(discardPile, deckID, drawSpecificCard);
                        }
                        else if (ShuffleDiscardPile())
                        {
                            cardInstance = FindCard(drawPile, deckID, null);
                        }
                    }

                    if (cardInstance == null)
                    {
                        break;
                    }

                    if (IsHandFull())
                    {
                        SendToDiscardPile(cardInstance);
                        continue;
                    }

                    AddCardToHand(cardInstance);
                    onCardDrawn?.Invoke(cardInstance);
                    OnDrawCard trigger = TriggerPool.Acquire<OnDrawCard>().Init(cardInstance, turnDraw);
                    await BattleManager.ApplyTriggeredEffects(trigger, null, cancellationToken);
                    TriggerPool.Release(trigger);
                }
            }
            finally
            {
                movesInProgress--;
            }
        }

        /// <summary>
        /// The first card of the pile, from its top, of deckID (any deck when default) and
        /// cardDescriptor (any card when null).
        /// </summary>
        private static CardInstance FindCard(List<CardInstance> pile, DeckID deckID, CardDescriptor cardDescriptor)
        {
            return pile.Find(cardInstance => (deckID == default || cardInstance.DeckId == deckID) &&
                                             (cardDescriptor == null || cardInstance.CardDescriptor == cardDescriptor));
        }

        public override async UniTask DiscardCard(CardInstance cardInstance, DiscardType discardType, CancellationToken cancellationToken = new CancellationToken())
        {
            movesInProgress++;
            try
            {
                SendToDiscardPile(cardInstance);
                OnDiscardCard trigger = TriggerPool.Acquire<OnDiscardCard>().Init(cardInstance, discardType);
                await BattleManager.ApplyTriggeredEffects(trigger, null, cancellationToken);
                TriggerPool.Release(trigger);
            }
            finally
            {
                movesInProgress--;
            }
        }

        public override async UniTask ExhaustCard(CardInstance cardInstance, bool showcaseExhaust = false, CancellationToken cancellationToken = new CancellationToken())
        {
            movesInProgress++;
            try
            {
                RemoveFromPiles(cardInstance);
                exhaustPile.Add(cardInstance);
                OnExhaustCard trigger = TriggerPool.Acquire<OnExhaustCard>().Init(cardInstance);
                await BattleManager.ApplyTriggeredEffects(trigger, null, cancellationToken);
                TriggerPool.Release(trigger);
            }
            finally
            {
                movesInProgress--;
            }
        }

        /// <summary>
        /// The player discards a card of the hand on purpose: it is discarded as an active discard,
        /// then the effects its active-discard value selects run on the heroes.
        /// </summary>
        public async UniTask ActiveDiscardCard(CardInstance cardInstance, CancellationToken cancellationToken = new CancellationToken())
        {
            ActiveDiscardDescriptor activeDiscard = cardInstance.GetActiveDiscardDescriptor();
            await DiscardCard(cardInstance, DiscardType.ActiveDiscard, cancellationToken);
            if (activeDiscard != null)
            {
                await activeDiscard.ApplyEffects(new CardLogic(cardInstance), BattleManager, this, cancellationToken);
            }
        }

        /// <summary>
        /// Exhausts one copy of the card from the hand, if the hand has one.
        /// </summary>
        public async UniTask ExhaustCardFromHand(CardDescriptor cardDescriptor)
        {
            CardInstance cardInstance = FindCard(hand, default, cardDescriptor);
            if (cardInstance != null)
            {
                await ExhaustCard(cardInstance);
            }
        }

        /// <summary>
        /// Moves the card into the hand, without trigger.
        /// </summary>
        public void AddCardToHand(CardInstance cardInstance)
        {
            RemoveFromPiles(cardInstance);
            cardInstance.ResetTurnsInHand();
            hand.Add(cardInstance);
        }

        /// <summary>
        /// Moves the card onto the discard pile, without trigger.
        /// </summary>
        public void SendToDiscardPile(CardInstance cardInstance)
        {
            RemoveFromPiles(cardInstance);
            discardPile.Add(cardInstance);
        }

        private void RemoveFromPiles(CardInstance cardInstance)
        {
            if (!hand.Remove(cardInstance) && !drawPile.Remove(cardInstance) && !discardPile.Remove(cardInstance))
            {
                exhaustPile.Remove(cardInstance);
            }
        }

        public override IEnumerable<CardInstance> EnumerateCardInHands()
        {
            return hand;
        }

        public override IEnumerable<CardInstance> EnumerateCardInDeck()
        {
            return drawPile;
        }

        public override IEnumerable<CardInstance> EnumerateCardInDiscard()
        {
            return discardPile;
        }

        public IEnumerable<CardInstance> EnumerateCardInExhaust()
        {
            return exhaustPile;
        }

        /// <summary>
        /// The choice is made at once, by CardsSelectionHandler or as the first minCount cards.
        /// The cards never leave their piles while offered, so there is no pile to restore.
        /// </summary>
        public override void RequestCardsSelection(List<CardInstance> cards, int minCount, int maxCount, LocalizedString description,
            System.Action<List<CardInstance>, List<CardInstance>> onSelectionDone = null,
            bool restoreSelectedCardsStack = true, bool restoreUnselectedCardsStack = true)
        {
            List<CardInstance> selected = CardsSelectionHandler != null
                ? CardsSelectionHandler(cards, minCount, maxCount)
                : cards.GetRange(0, Mathf.Min(minCount, cards.Count));
            List<CardInstance> unselected = cards.FindAll(cardInstance => !selected.Contains(cardInstance));
            onSelectionDone?.Invoke(selected, unselected);
        }

        /// <summary>
        /// The discard pile, shuffled, goes under the draw pile.
        /// </summary>
        public override bool ShuffleDiscardPile()
        {
            if (discardPile.Count == 0)
            {
                return false;
            }
            Shuffle(discardPile);
            drawPile.AddRange(discardPile);
            discardPile.Clear();
            return true;
        }

        private static void Shuffle(List<CardInstance> pile)
        {
            for (int i = pile.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (pile[i], pile[j]) = (pile[j], pile[i]);
            }
        }
    }
}
