/*
 * Links a character's InteractionComponent start-interaction event to the overridable
 * OnStartInteraction, keeping the subscription in step with this component's enabled state. Setup
 * stores the component and subscribes only if this component is enabled, after which OnEnable and
 * OnDisable add or remove the listener. A flag keeps the listener from being added or removed
 * twice. Setup also raises the optional icon to the character's height.
 */
namespace EVROLIN.GPE {
    using UnityEngine;
    using UnityEngine.UI;

    public class CharacterGPEBase : MonoBehaviour {
        [SerializeField]
        private GameObject icon = null;

        InteractionComponent interactionComponent = null;

        /// <summary>
        /// True while the listener is attached, so OnEnable after Setup does not add it again and
        /// OnDisable does not remove it twice.
        /// </summary>
        private bool registeredToInteraction;

        /// <summary>
        /// Until this runs, OnEnable and OnDisable do nothing because interactionComponent is still
        /// null.
        /// </summary>
        public void Setup(InteractionComponent interactionComponent) {
            this.interactionComponent = interactionComponent;
            interactionComponent.GenerateAnchorsAroundGameObject();
            if (this.enabled) {
                interactionComponent.onStartInteraction.AddListener(OnStartInteraction);
                registeredToInteraction = true;
            }

            // Only the icon's local y changes, to the character height, while x and z are kept;
            // this is skipped when there is no icon or no CharacterBounds on the interaction
            // component's object.
            if (icon != null && interactionComponent.TryGetComponent(out CharacterBounds characterBounds)) {
                float characterHeight = characterBounds.GetCharacterHeight();
                icon.transform.localPosition = new Vector3(icon.transform.localPosition.x, characterHeight, icon.transform.localPosition.z);
            }
        }

        public void OnEnable() {
            if (interactionComponent != null && !registeredToInteraction) {
                interactionComponent.onStartInteraction.AddListener(OnStartInteraction);
                registeredToInteraction = true;
            }
        }

        public void OnDisable() {
            if (interactionComponent != null && registeredToInteraction) {
                interactionComponent.onStartInteraction.RemoveListener(OnStartInteraction);
                registeredToInteraction = false;
            }
        }

        /// <summary>
        /// Empty by default; subclasses override it to react. gao is the object passed by the
        /// event.
        /// </summary>
        protected virtual void OnStartInteraction(GameObject gao) {
            
        }
    }
}
