namespace GameUI
{
    using UnityEngine;

    /// <summary>
    /// A popup whose Open takes its own parameters class.
    /// </summary>
    public abstract class PopupWithParameters<T> : Popup where T : PopupParameters
    {
        public override void Open(GameObject parent, PopupParameters parameters)
        {
            Open(parent, (T)parameters);
        }

        public abstract void Open(GameObject parent, T popupParameters);
    }
}
