/*
 * Builds one button for each card in every hero's deck, reading the heroes from the registered
 * CharactersManager and the cards from the DecksManager. A click spends the fire's hours through
 * TryUseHours. Only when that succeeds does it remove the card from the decks manager and destroy
 * its own button; a failed payment leaves both in place.
 */
using CardEngine;
using EVROLIN;
using EVROLIN.GPE;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// The decks of the group at a campfire: each card has a button that removes it from its deck
    /// for the removal cost, paid in the fire's hours.
    /// </summary>
    public class CampFireDecksPopup : PopupWithParameters<CampFireDecksPopup.Parameters>
    {
        public class Parameters : PopupParameters
        {
            public CampFire campFire;
            public int removeCost;
            public int upgradeCost;
        }

        [SerializeField]
        private Button cardButtonPrefab;
        [SerializeField]
        private Transform cardsLayout;

        public override void Open(GameObject parent, Parameters popupParameters)
        {
            var decksManager = GameManagers.GetManager<DecksManager>();
            foreach (Hero hero in GameManagers.GetManager<CharactersManager>().Heroes)
            {
                foreach (CardInstance card in decksManager.EnumerateCards(hero.DeckID))
                {
                    Button cardButton = Instantiate(cardButtonPrefab, cardsLayout);
                    cardButton.GetComponentInChildren<TextMeshProUGUI>().text = $"{hero.name}: {card.CardDescriptor.name}";
                    // The lambda captures this iteration's card and button, so each button removes
                    // only its own card, and clicking again after a failed payment tries again.
                    cardButton.onClick.AddListener(() =>
                    {
                        if (popupParameters.campFire.TryUseHours(popupParameters.removeCost))
                        {
                            decksManager.RemoveCard(card.CardInstanceId);
                            Destroy(cardButton.gameObject);
                        }
                    });
                }
            }
        }
    }
}
