using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The end of the game, opened from the statue once every crystal is activated; its view holds
    /// its text.
    /// </summary>
    public class EndGamePopup : Popup
    {
        public override void Open(GameObject parent, PopupParameters parameters)
        {
        }
    }
}
