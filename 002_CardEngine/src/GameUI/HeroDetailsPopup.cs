/*
 * Shows a hero's details: the passed character's current character is displayed in this popup's
 * own CharacterInformation. Help data is then collected from that character, and the help panel is
 * filled and shown only when there is at least one entry.
 */
namespace GameUI {
    using UnityEngine;
    using EVROLIN.GameUI;

    public class HeroDetailsPopup : PopupWithParameters<HeroDetailsPopup.PopupParameters> {
        [System.Serializable]
        public class PopupParameters : global::GameUI.PopupParameters {
            public CharacterInformation characterInformation;
        }

        [SerializeField]
        private CharacterInformation characterInformation = null;

        [SerializeField]
        private HelpPanel helpPanel = null;

        public override void Open(GameObject parent, HeroDetailsPopup.PopupParameters popupParameters) {
            
            this.characterInformation.DisplayCharacterInformation(popupParameters.characterInformation.CurrentCharacter, true, true, true, true, false, null, null);

            if (helpPanel) {
                // The current character is cast to Hero, so a character that is not a Hero throws
                // here.
                EVROLIN.GameUI.HelpDataCollection helpDatas = new EVROLIN.GameUI.HelpDataCollection();
                ((EVROLIN.Hero)this.characterInformation.CurrentCharacter).CollectHelpData(helpDatas);

                if (helpDatas.Count > 0) {
                    this.helpPanel.Setup(helpDatas);
                }
                // With no entries, Setup is skipped and the panel is hidden.
                this.helpPanel.gameObject.SetActive(helpDatas.Count > 0);
            }
        }
    }
}
