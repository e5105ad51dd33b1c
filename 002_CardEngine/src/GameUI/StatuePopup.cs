/*
 * Shows a statue message chosen by how many crystals are activated. Only once all of them are
 * activated does it show a button that opens the end game popup. All setup happens in Awake; Open
 * and the empty Parameters class carry nothing.
 */
using Dino.LocalizationKeyGenerator;
using EVROLIN;
using EVROLIN.Progression;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace GameUI
{
    public class StatuePopup : PopupWithParameters<StatuePopup.Parameters>
    {
        [System.Serializable]
        public class Parameters : PopupParameters
        {
        }

        [SerializeField, AutoKey("{rootName}_NoneActivated", true)]
        private LocalizedString noneActivatedString;
        [SerializeField, AutoKey("{rootName}_PartiallyActivated", true)]
        private LocalizedString partiallyActivatedString;
        [SerializeField, AutoKey("{rootName}_Activated", true)]
        private LocalizedString activatedString;
        [SerializeField]
        private LocalizeStringEvent popupText;
        [SerializeField]
        private Button activateCrystalButton;
        [SerializeField]
        private Popup endGamePopup;

        void Awake()
        {
            var progressionManager = GameManagers.GetManager<ProgressionManager>();
            // The button starts hidden and is shown and wired only in the all-activated branch.
            activateCrystalButton.gameObject.SetActive(false);

            if (progressionManager.AreAllCrystalsActivated())
            {
                popupText.StringReference = activatedString;
                activateCrystalButton.gameObject.SetActive(true);
                activateCrystalButton.onClick.AddListener(OnActivateCrystalButtonClicked);
            }
            else
            {
                // Zero activated crystals selects the none text; any other count short of all
                // selects the partial text.
                if (progressionManager.GetCrystalActivatedCount() == 0)
                {
                    popupText.StringReference = noneActivatedString;
                }
                else
                {
                    popupText.StringReference = partiallyActivatedString;
                }
            }
        }

        /// <summary>
        /// Left empty because the text and button are already set in Awake.
        /// </summary>
        public override void Open(GameObject parent, Parameters popupParameters)
        {
        }

        void OnActivateCrystalButtonClicked ()
        {
            Popup.CreateAndOpen(endGamePopup, null);
        }
    }
}
