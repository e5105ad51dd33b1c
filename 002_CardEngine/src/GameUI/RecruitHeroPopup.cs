using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// Asks whether a hero met on the way joins the group: Recruit closes it, Cancel cancels it.
    /// </summary>
    public class RecruitHeroPopup : PopupWithParameters<RecruitHeroPopupParameters>
    {
        [SerializeField]
        private LocalizeStringEvent titleText;
        [SerializeField]
        private Button recruitButton;
        [SerializeField]
        private Button cancelButton;

        public override void Open(GameObject parent, RecruitHeroPopupParameters popupParameters)
        {
            titleText.StringReference.Add("heroName", popupParameters.wanderingHero.GetCharacterName());
            titleText.StringReference.RefreshString();
            recruitButton.onClick.AddListener(Close);
            cancelButton.onClick.AddListener(() =>
            {
                onCloseOrCancel.Invoke(true);
                Destroy(gameObject);
            });
        }
    }
}
