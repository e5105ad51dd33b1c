namespace GameUI
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// A screen shown over the game: made from its view by CreateAndOpen, filled by Open, destroyed by Close.
    /// </summary>
    public abstract class Popup : MonoBehaviour
    {
        /// <summary>
        /// Raised when the popup goes away; the argument tells whether it was canceled.
        /// </summary>
        public UnityEvent<bool> onCloseOrCancel = new UnityEvent<bool>();

        public static T CreateAndOpen<T>(T prefab, PopupParameters parameters) where T : Popup
        {
            T popup = Instantiate(prefab);
            popup.Open(null, parameters);
            return popup;
        }

        public abstract void Open(GameObject parent, PopupParameters parameters);

        public void Close()
        {
            onCloseOrCancel.Invoke(false);
            Destroy(gameObject);
        }
    }
}
