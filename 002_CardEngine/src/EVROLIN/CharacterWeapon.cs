using AnimationFsm;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// The model of a weapon a character holds: its trail, and its own animations, played in step
    /// with the character's.
    /// </summary>
    public class CharacterWeapon : MonoBehaviour
    {
        public bool IsTrailActive { get; private set; }

        public void ActivateTrail(bool active)
        {
            IsTrailActive = active;
        }

        public void RequestAction(ActionStateId actionId)
        {
            if (TryGetComponent<AnimationStateMachineControllerBase>(out var animationController))
            {
                animationController.RequestAction(actionId);
            }
        }
    }
}
