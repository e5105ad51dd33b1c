/*
 * Tracks whether a character is idle or acting: both RequestAction overloads go through
 * PlayAction, which logs the action and restarts the timer, and Update advances that timer each
 * frame unless staying was requested.
 */
using Animancer;
using UnityEngine;

namespace AnimationFsm
{
    /// <summary>
    /// Plays a character's action states: an action lasts actionDuration seconds and then goes
    /// back to Idle, unless it is asked to stay; CancelAction goes back to Idle at once.
    /// </summary>
    public class AnimationStateMachineControllerBase : MonoBehaviour
    {
        [SerializeField] private float actionDuration = 0.5f;

        private MacroState macroState = MacroState.Idle;
        private bool stayInActionState;
        private float actionTime;
        private float aimUpOffset;

        public MacroState GetCurrentMacroState() => macroState;

        public void SetAimUpOffset(float angle)
        {
            aimUpOffset = angle;
        }

        /// <summary>
        /// The transition's ToString text is what names the action in the log.
        /// </summary>
        public void RequestAction(ITransition transition, bool stayInActionState, int overridePriority)
        {
            PlayAction(transition.ToString(), stayInActionState);
        }

        public void RequestAction(ActionStateId actionId)
        {
            PlayAction(actionId.ToString(), false);
        }

        public void CancelAction()
        {
            // When already Idle, nothing is logged and the state is left as is.
            if (macroState != MacroState.Idle)
            {
                Debug.Log($"{gameObject.name} cancels its action");
                macroState = MacroState.Idle;
            }
        }

        private void PlayAction(string action, bool stay)
        {
            Debug.Log($"{gameObject.name} plays {action}" + (aimUpOffset != 0 ? $" aiming {aimUpOffset} degrees up" : ""));
            macroState = MacroState.Action;
            stayInActionState = stay;
            // Resetting means a request made mid-action gets the full duration again, e.g. a
            // second request at 0.4s with the 0.5s default ends at 0.9s.
            actionTime = 0;
        }

        private void Update()
        {
            // A staying action never times out; CancelAction or a new non-staying request ends it.
            if (macroState == MacroState.Action && !stayInActionState)
            {
                actionTime += Time.deltaTime;
                if (actionTime >= actionDuration)
                {
                    macroState = MacroState.Idle;
                }
            }
        }
    }
}
