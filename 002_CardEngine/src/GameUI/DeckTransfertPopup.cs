/*
 * Popup for a deck transfer between two heroes. Open puts the source and destination names into
 * the title and into both button labels, then wires the buttons. It shows only the source hero's
 * deck and greys out cards the destination hero cannot potentially play. The accept button reports
 * false to the caller's callback and the transfer button reports true, and both close the popup.
 */
namespace GameUI {
    using System;
    using System.Collections.Generic;
    using EVROLIN;
    using UnityEngine;
    using UnityEngine.Localization.Components;
    using UnityEngine.UI;

    public class DeckTransfertPopup : PopupWithParameters<DeckTransfertPopup.Parameters> {
        [System.Serializable]
        public class Parameters : PopupParameters {
            public Hero sourceHero;
            public Hero destHero;
            /// <summary>
            /// Receives false from the accept button and true from the transfer button.
            /// </summary>
            public Action<bool> acceptAction;
        }

        [SerializeField] private DeckDisplay deckDisplay;
        [SerializeField] private UnityEngine.Localization.Components.LocalizeStringEvent titleText;
        [SerializeField] private string sourceHeroNameArg = "sourceHeroName";
        [SerializeField] private string destHeroNameArg = "destHeroName";
        [SerializeField] private Button acceptButton;
        [SerializeField] private Button transfertButton;

        Parameters popupParameters;

        public override void Open(GameObject parent, Parameters popupParameters) {
            this.popupParameters = popupParameters;
            // Arguments are added to the localized string and then refreshed so the text picks up
            // the names.
            titleText.StringReference.Add(sourceHeroNameArg, popupParameters.sourceHero.GetCharacterName());
            titleText.StringReference.Add(destHeroNameArg, popupParameters.destHero.GetCharacterName());
            titleText.StringReference.RefreshString();

            var acceptStringEvents = acceptButton.GetComponentInChildren<LocalizeStringEvent>();
            // Button labels are optional; a button without a LocalizeStringEvent keeps its text
            // unchanged.
            if (acceptStringEvents != null) {
                acceptStringEvents.StringReference.Add(sourceHeroNameArg, popupParameters.sourceHero.GetCharacterName());
                acceptStringEvents.StringReference.Add(destHeroNameArg, popupParameters.destHero.GetCharacterName());
                acceptStringEvents.StringReference.RefreshString();

            }
            // A listener is added on every call to Open.
            acceptButton.onClick.AddListener(OnAcceptClick);

            var transfertStringEvents = transfertButton.GetComponentInChildren<LocalizeStringEvent>();
            if (transfertStringEvents != null) {
                transfertStringEvents.StringReference.Add(sourceHeroNameArg, popupParameters.sourceHero.GetCharacterName());
                transfertStringEvents.StringReference.Add(destHeroNameArg, popupParameters.destHero.GetCharacterName());
                transfertStringEvents.StringReference.RefreshString();
            }

            transfertButton.onClick.AddListener(OnTransfertClick);

            deckDisplay.SetDeckFilter(new List<CardEngine.DeckID> { popupParameters.sourceHero.DeckID });
            // The predicate returns true, meaning grey, for cards the destination hero cannot
            // potentially play; it captures popupParameters.
            deckDisplay.SetIsCardGrayscalePredicate((cardInstance) => { return !cardInstance.IsPotentiallyPlayableBy(popupParameters.destHero); });
        }

        void OnAcceptClick() {
            this.popupParameters.acceptAction?.Invoke(false);
            Close();
        }

        void OnTransfertClick() {
            this.popupParameters.acceptAction?.Invoke(true);
            Close();
        }
    }
}
