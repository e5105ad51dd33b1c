/*
 * Keeps every card instance in two indexes that must stay in step: a list per DeckID and a lookup
 * by CardInstanceId. Cards enter only through AddCard, which fills both, and leave through
 * RemoveCard or RemoveDeck, which clear both. OnBattleEnd removes BattleCard instances and passes
 * the end of the battle to the others. The upgrade search scans the id index across all decks. The
 * manager registers itself with GameManagers while it exists, so other code can look it up there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardEngine
{
    /// <summary>
    /// Every card of the game, by deck: each hero has a deck, and cards made without a deck are
    /// kept under the default DeckID.
    /// </summary>
    public class DecksManager : MonoBehaviour
    {
        /// <summary>
        /// A deck's list is created with its first card and keeps insertion order; it stays,
        /// possibly empty, until RemoveDeck.
        /// </summary>
        private readonly Dictionary<DeckID, List<CardInstance>> decks = new Dictionary<DeckID, List<CardInstance>>();
        private readonly Dictionary<CardInstanceId, CardInstance> cards = new Dictionary<CardInstanceId, CardInstance>();

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        /// <summary>
        /// Each call makes a new instance with a freshly generated id, so adding the same
        /// descriptor twice gives two distinct cards.
        /// </summary>
        public CardInstance AddCardToDeck(DeckID deckId, CardDescriptor cardDescriptor, CardInstanceType cardInstanceType)
        {
            return AddCard(new CardInstance(deckId, CardInstanceId.Generate(), cardDescriptor, cardInstanceType));
        }

        public CardInstance AddCardCopyToDeck(DeckID deckId, CardInstance originalCardInstance, CardInstanceType cardInstanceType)
        {
            return AddCard(new CardInstance(deckId, CardInstanceId.Generate(), originalCardInstance, cardInstanceType));
        }

        private CardInstance AddCard(CardInstance cardInstance)
        {
            if (!decks.TryGetValue(cardInstance.DeckId, out List<CardInstance> deck))
            {
                deck = new List<CardInstance>();
                decks.Add(cardInstance.DeckId, deck);
            }
            deck.Add(cardInstance);
            // Dictionary.Add throws if this id is already in the lookup.
            cards.Add(cardInstance.CardInstanceId, cardInstance);
            return cardInstance;
        }

        public void RemoveCard(CardInstanceId cardInstanceId)
        {
            // The indexer below finds the deck because a card still in the id lookup still has its
            // deck list; RemoveDeck clears both together.
            if (cards.Remove(cardInstanceId, out CardInstance cardInstance))
            {
                decks[cardInstance.DeckId].Remove(cardInstance);
            }
        }

        public CardInstance GetCardInstance(CardInstanceId cardInstanceId)
        {
            return cards.TryGetValue(cardInstanceId, out CardInstance cardInstance) ? cardInstance : null;
        }

        public IEnumerable<CardInstance> EnumerateCards(DeckID deckId)
        {
            // Returns the deck's own list, so callers see later adds and removes, and changing the
            // deck while enumerating it breaks that enumeration; an unknown deck gives a new empty
            // list.
            return decks.TryGetValue(deckId, out List<CardInstance> deck) ? deck : new List<CardInstance>();
        }

        /// <summary>
        /// The cards made for the battle leave their decks; the others count one battle off their
        /// battle-long modifiers and upgrades.
        /// </summary>
        public void OnBattleEnd()
        {
            // Iterates a copy because RemoveCard changes the dictionary, which would make
            // enumerating cards.Values throw.
            foreach (CardInstance cardInstance in new List<CardInstance>(cards.Values))
            {
                if (cardInstance.CardInstanceType == CardInstanceType.BattleCard)
                {
                    RemoveCard(cardInstance.CardInstanceId);
                }
                else
                {
                    cardInstance.OnBattleEnd();
                }
            }
        }
    
        public void AddCardsToDeck(DeckID deckId, IEnumerable<CardDescriptor> cardDescriptors, CardInstanceType cardInstanceType = CardInstanceType.PermanentCard)
        {
            foreach (CardDescriptor cardDescriptor in cardDescriptors)
            {
                AddCardToDeck(deckId, cardDescriptor, cardInstanceType);
            }
        }

        public void RemoveDeck(DeckID deckId)
        {
            // Clearing the cards from the id lookup keeps both indexes in step; an unknown deck is
            // ignored.
            if (decks.Remove(deckId, out List<CardInstance> deck))
            {
                foreach (CardInstance cardInstance in deck)
                {
                    cards.Remove(cardInstance.CardInstanceId);
                }
            }
        }

        /// <summary>
        /// Another card of the decks that can be spent to upgrade this one: the same card at the
        /// same upgrade level; null when there is none.
        /// </summary>
        public CardInstance FindMatchingCardForUpgrade(CardInstance cardInstance)
        {
            // Searches every deck, not only the card's own, and returns the first match in
            // dictionary order.
            foreach (CardInstance other in cards.Values)
            {
                if (IsMatchingForUpgrade(other, cardInstance))
                {
                    return other;
                }
            }
            return null;
        }

        public static bool IsMatchingForUpgrade(CardInstance material, CardInstance cardInstance)
        {
            // Reference inequality keeps a card from matching itself; two copies of one descriptor
            // both at upgrade level 1 match, but at levels 1 and 2 they do not.
            return material != cardInstance && material.CardDescriptor == cardInstance.CardDescriptor && material.GetUpgradeLevel() == cardInstance.GetUpgradeLevel();
        }
    }
}
