using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardEngine
{
    /// <summary>
    /// A list of cards with a number of copies each: a starting deck, or a loot table that cards
    /// are drawn from at random.
    /// </summary>
    public class DeckDescriptor : ScriptableObject
    {
        public delegate bool CardFilter(CardDescriptor card);

        [Serializable]
        public class Entry
        {
            public CardDescriptor card;
            public int count = 1;
        }

        [SerializeField] private List<Entry> cards = new List<Entry>();

        /// <summary>
        /// Every card of the list, as many times as its count.
        /// </summary>
        public List<CardDescriptor> GenerateCardList()
        {
            List<CardDescriptor> cardList = new List<CardDescriptor>();
            foreach (Entry entry in cards)
            {
                for (int i = 0; i < entry.count; i++)
                {
                    cardList.Add(entry.card);
                }
            }
            return cardList;
        }

        /// <summary>
        /// One card at random among those the filter accepts (null when none); with useCount each
        /// card weighs as many as its count, otherwise the cards weigh alike.
        /// </summary>
        public CardDescriptor GetRandomCard(CardFilter filter, bool useCount)
        {
            List<Entry> candidates = cards.FindAll(entry => entry.card != null && entry.count > 0 && (filter == null || filter(entry.card)));
            int total = 0;
            foreach (Entry entry in candidates)
            {
                total += useCount ? entry.count : 1;
            }
            int pick = UnityEngine.Random.Range(0, total);
            foreach (Entry entry in candidates)
            {
                pick -= useCount ? entry.count : 1;
                if (pick < 0)
                {
                    return entry.card;
                }
            }
            return null;
        }
    }
}
