namespace GameUI
{
    using UnityEngine;

    /// <summary>
    /// Opens the popup it is set up with.
    /// </summary>
    public class PopupOpener : MonoBehaviour
    {
        [SerializeField]
        private Popup popup;

        [SerializeReference]
        private PopupParameters popupParameters;

        public void OpenPopup()
        {
            Popup.CreateAndOpen(popup, popupParameters);
        }
    }
}
