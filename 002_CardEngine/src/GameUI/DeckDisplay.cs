/*
 * Keeps a list of card rows in step with the chosen decks: setting the deck filter or the grey
 * predicate rebuilds every row from DecksManager. Rows come deck by deck in filter order, and
 * within a deck in the order the manager enumerates them.
 */
namespace GameUI
{
    using System;
    using System.Collections.Generic;
    using CardEngine;
    using UnityEngine;
    using UnityEngine.Localization.Components;

    /// <summary>
    /// Lists the cards of the filtered decks, one row per card; a row whose card the predicate names
    /// is shown greyed out.
    /// </summary>
    public class DeckDisplay : MonoBehaviour
    {
        [SerializeField]
        private GameObject cardTemplate;
        [SerializeField]
        private GameObject content;

        /// <summary>
        /// Copied from the list passed to SetDeckFilter, so later changes to the caller's list have
        /// no effect until the filter is set again.
        /// </summary>
        private readonly List<DeckID> deckFilter = new List<DeckID>();
        /// <summary>
        /// Null until set; with no predicate every row is drawn at full strength.
        /// </summary>
        private Func<CardInstance, bool> isCardGrayscale;
        private readonly List<GameObject> cardRows = new List<GameObject>();

        public void SetDeckFilter(List<DeckID> decks)
        {
            deckFilter.Clear();
            deckFilter.AddRange(decks);
            Refresh();
        }

        public void SetIsCardGrayscalePredicate(Func<CardInstance, bool> predicate)
        {
            isCardGrayscale = predicate;
            Refresh();
        }

        private void Refresh()
        {
            // Old rows are destroyed before new ones are made, so each refresh shows every card of
            // the filter once.
            foreach (GameObject row in cardRows)
            {
                Destroy(row);
            }
            cardRows.Clear();
            DecksManager decksManager = GameManagers.GetManager<DecksManager>();
            foreach (DeckID deck in deckFilter)
            {
                foreach (CardInstance card in decksManager.EnumerateCards(deck))
                {
                    GameObject row = Instantiate(cardTemplate, content.transform);
                    row.GetComponentInChildren<LocalizeStringEvent>().StringReference = card.CardName;
                    // A greyed row is drawn at half strength.
                    row.GetComponent<CanvasGroup>().alpha = isCardGrayscale != null && isCardGrayscale(card) ? 0.5f : 1f;
                    cardRows.Add(row);
                }
            }
        }
    }
}
