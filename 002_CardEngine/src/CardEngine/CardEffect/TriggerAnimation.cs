/*
 * Plays an animation on the card user as a card effect, optionally turning it first to face a
 * target. When the context is not immediate, OnApplyEffect rotates toward a target cell, sets an
 * aim-up offset, awaits TriggerAnimationOnGameObject and then sets the offset back to zero. The
 * editor preview path reuses the same helper through a coroutine. The helper waits for the idle
 * macro state, switches weapon trails on around the request, and waits delay seconds before
 * returning, so a caller awaiting the effect resumes only after that delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AnimationFsm;
using Animancer;
using Cysharp.Threading.Tasks;
using Helpers;
using Object = UnityEngine.Object;
using EVROLIN;
using EVROLIN.Navigation;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [Serializable]
    public class TriggerAnimation : CardEffectBase, IMonsterEffect
    {
        [SerializeField] private bool rotateTowardTarget = true;
        [SerializeField] private bool waitForIdleState = true;
        [SerializeField] private bool useDefaultRotationSpeed = true;
        /// <summary>
        /// Used only when useDefaultRotationSpeed is false; otherwise NaN is passed to RotateToward
        /// in its place.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.Unit(Sirenix.OdinInspector.Units.Degree)] private float rotationSpeed = 360;
        [SerializeField] private float aimUpAngle;
        /// <summary>
        /// Chooses how the action is requested: through the transition, or through an action-state
        /// id that is also sent to each weapon.
        /// </summary>
        private enum AnimationMode { ClipTransition = 1, ActionState = 2 }
        [SerializeField] private AnimationMode animationMode = AnimationMode.ClipTransition;
        /// <summary>
        /// Passed as the priority argument of RequestAction, in ClipTransition mode only.
        /// </summary>
        [SerializeField] private int overridePriority = -1;
        [UnityEngine.SerializeReference] private ITransition transition = new ClipTransition();
        [SerializeField] private AnimationFsm.ActionStateId actionId;
        /// <summary>
        /// Passed to RequestAction together with the transition, in ClipTransition mode only.
        /// </summary>
        [SerializeField] private bool stayInActionState;
        [SerializeField] private bool activateWeaponTrails;
        /// <summary>
        /// Seconds waited after the request before trails are switched off and the helper returns.
        /// </summary>
        [SerializeField] private float delay;
        protected override async Cysharp.Threading.Tasks.UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext,
            System.Threading.CancellationToken cancellationToken = default)
        {
            // Immediate contexts, such as the preview built in CharacterTriggeredEffects, skip the
            // whole animation.
            if (!effectContext.immediate)
            {
                if (rotateTowardTarget)
                {
                    NavigationNode targetCell = default;
                    if (effectContext.targets is not null)
                    {
                        // Keeps the last target whose cell differs from the user's own cell.
                        // Targets on the user's cell are ignored, so a self-target alone leaves
                        // targetCell at its default.
                        foreach (var target in effectContext.targets.targets)
                        {
                            if (target.cell != effectContext.CardUser.NavigationAnchor.CurrentCell)
                            {
                                targetCell = target.cell;
                            }
                        }
                    }
                    if (effectContext.targets is  not null
                        && targetCell != NavigationNode.invalid 
                        && effectContext.CardUser.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                    {
                        // Re-checked on each UniTask update: the wait lasts while RotateToward
                        // returns more than 0.1. NaN is passed as the speed when
                        // useDefaultRotationSpeed is set.
                        await UniTask.WaitWhile(() => locomotionComponent.RotateToward(targetCell.GetPosition(), 
                                    useDefaultRotationSpeed ? float.NaN: rotationSpeed)
                                > 0.1f,
                            cancellationToken: cancellationToken);
                    }    
                }
                
                // The offset is applied before the animation starts and reset to zero once the
                // helper returns, so it only affects this action.
                effectContext.CardUser.FsmController.SetAimUpOffset(aimUpAngle);
                await TriggerAnimationOnGameObject(effectContext.CardUser.gameObject, effectContext.CardUser.FsmController,
                    cancellationToken);
                effectContext.CardUser.FsmController.SetAimUpOffset(0);
            }
        }

        /// <summary>
        /// Runs the same sequence on any GameObject without a card context: no rotation, no aim
        /// offset and no cancellation token.
        /// </summary>
        public override IEnumerator PreviewRealisationOnGameobject(GameObject gao)
        {
            var animationController = gao.GetComponentInChildren<AnimationFsm.AnimationStateMachineControllerBase>();
            yield return TriggerAnimationOnGameObject(gao, animationController).ToCoroutine();
        }

        private async UniTask TriggerAnimationOnGameObject(GameObject gao, AnimationStateMachineControllerBase animationController,  
            System.Threading.CancellationToken cancellationToken = default) 
        {
            // A missing controller only logs an error. The rest of the sequence still runs,
            // including trail toggling and the delay.
            if (waitForIdleState)
            {
                if (animationController != null)
                {
                    await UniTask.WaitUntil(() => animationController.GetCurrentMacroState() == MacroState.Idle,
                        cancellationToken: cancellationToken);
                }
                else
                {
                    Debug.LogError("CardUSer doesn't have an animation controller");
                }
            }

            if (activateWeaponTrails)
            {
                foreach (var characterWeapon in gao.GetComponentsInChildren<CharacterWeapon>())
                {
                    characterWeapon.ActivateTrail(true);
                }
            }
            
            if (animationMode == AnimationMode.ClipTransition)
            {
                if (animationController != null)
                {
                    animationController
                        .RequestAction(transition, stayInActionState, overridePriority);
                }
                else
                {
                    Debug.LogError("CardUSer doesn't have an animation controller");
                }
            }
            else if (animationMode == AnimationMode.ActionState)
            {
                if (animationController != null)
                {
                    animationController.RequestAction(actionId);
                    // Every CharacterWeapon under the object receives the same action id as the
                    // character.
                    foreach (var characterWeapon in gao.GetComponentsInChildren<CharacterWeapon>())
                    {
                        characterWeapon.RequestAction(actionId);
                    }
                }
                else
                {
                    Debug.LogError("CardUSer doesn't have an animation controller");
                }
            }
            
            await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: cancellationToken);
            
            // Weapons are looked up again here, so this pass acts on the weapons present after the
            // delay, not those found before it.
            if (activateWeaponTrails)
            {
                foreach (var characterWeapon in gao.GetComponentsInChildren<CharacterWeapon>())
                {
                    characterWeapon.ActivateTrail(false);
                }
            }
        }
    }
}
