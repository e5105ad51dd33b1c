/*
 * Opens the PopupOpener on the same object whenever an interaction starts, and RequireComponent
 * ensures that component is present.
 */
namespace EVROLIN.GPE {
    using global::GameUI;
    using UnityEngine;

    [RequireComponent(typeof(PopupOpener))]
    public class CharacterGPEPopupOpener : CharacterGPEBase {
        protected override void OnStartInteraction(GameObject gao) {
            GetComponent<PopupOpener>().OpenPopup();
        }

    }
}
