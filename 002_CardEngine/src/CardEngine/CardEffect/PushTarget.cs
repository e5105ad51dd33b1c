/*
 * Pushes every selected target away from the card user by a number of cells, evaluated per target
 * and scaled by the weapon's push factor. Outside immediate mode it then waits until no target is
 * moving, before target cells are refreshed and each character is notified. Real characters are
 * pushed through their LocomotionComponent, and monsters then fire an OnMonsterMove trigger with
 * their resulting trajectory. Preview characters are teleported to the computed landing point
 * instead. The cell count is published to the preview as a single value or as a min-max range.
 */
using Cysharp.Threading.Tasks;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN;
using System;
using System.Threading;
using UnityEngine;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class PushTarget : CardEffectBase, IMonsterEffect
    {
        /// <summary>
        /// Evaluated once for each target, so targets can be pushed different distances.
        /// </summary>
        [SerializeField] private IntExpression<CardTargetExpressionContext> cellAmount;
        [SerializeField] private string cellAmountToken = "cell";

        /// <summary>
        /// Multiplies the unit push direction to give the force vector passed to the push.
        /// </summary>
        [SerializeField] private float pushForce = 10.0f;

        public override bool SupportPreview => true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // The push is issued before the wait, so targets are already moving when polling
            // starts.
            await DoPush(effectContext, previewContext, cancellationToken);
            if(!effectContext.immediate)
            {
                // Wait for all targets to stop moving
                await UniTask.WaitWhile(() =>
                {
                    if(effectContext.targets != null)
                    {
                        foreach(var target in effectContext.targets.targets)
                        {
                            if(target.character != null && target.character.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                            {
                                if (locomotionComponent.IsMoving()) return true;
                            }
                        }
                    }
                    return false;
                }, cancellationToken: cancellationToken);
            }

            // Also runs in immediate mode, straight after the push calls.
            NotifyTargets(effectContext);
        }

        private void NotifyTargets(CardEffectContext effectContext)
        {
            effectContext.UpdateTargetCells();

            if (effectContext.targets != null)
            {
                foreach (var target in effectContext.targets.targets)
                {
                    target.character?.OnPositionChangedByCard();
                }
            }
        }

        private async UniTask DoPush(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken)
        {
            // The token is created empty first, so the description has the argument even if no
            // value is set later, for example when evaluation below throws.
            previewContext?.CreateEmptySmartStringArg(cellAmountToken);

            // Without a weapon the factor is 1, so the evaluated amount is used as is.
            var pushFactor = 1.0f;
            if(effectContext.Weapon != null)
            {
                pushFactor = effectContext.Weapon.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.pushFactor);
            }

            if (effectContext.HasTargets())
            {
                int min = int.MaxValue;
                int max = int.MinValue;
                foreach (var target in effectContext.targets.targets)
                {
                    // Rounding happens after scaling: 3 cells with a factor of 1.5 gives 4.5, and
                    // Mathf.RoundToInt rounds that halfway value to the even 4.
                    int currentPushCellAmount = Mathf.RoundToInt(cellAmount.Evaluate(() => new CardTargetExpressionContext(effectContext, target)) * pushFactor);
                    if (currentPushCellAmount > max) max = currentPushCellAmount;
                    if (currentPushCellAmount < min) min = currentPushCellAmount;

                    if (target.character != null)
                    {
                        if(target.character.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                        {
                            // The push source is the card user's OriginalCharacter, while the
                            // direction is computed from the card user's current cell.
                            locomotionComponent.Push(effectContext.CardUser.OriginalCharacter, ComputePushDirection(effectContext.CardUser, target) * pushForce, currentPushCellAmount);
                            
                            if(target.character.MatchFilter(CharacterFilter.Monster))
                            {
                                // The trajectory is read right after Push, so the trigger carries
                                // the path that push produced.
                                var triggerData = Triggers.TriggerPool.Acquire<Triggers.OnMonsterMove>().Init(target.character, locomotionComponent.GetMovementTrajectory());
                                await effectContext.BattleManager.ApplyTriggeredEffects(triggerData, effectContext, cancellationToken);
                                Triggers.TriggerPool.Release(triggerData);
                            }
                        }
                        else if(target.character is PreviewCharacter previewCharacter)
                        {
                            // Lacking a LocomotionComponent, the preview character gets a computed
                            // push result with applyPushAtTheEndOfPath off and is placed directly
                            // on its grid landing point.
                            var pushContext = EVROLIN.LocomotionComponent.CreatePushContext(effectContext.CardUser, target.character, ComputePushDirection(effectContext.CardUser, target) * pushForce, currentPushCellAmount, applyPushAtTheEndOfPath:false);
                            previewCharacter.TeleportToPosition(pushContext.pushDestinationOnNavigationGrid);
                            previewContext?.AddPushPreview(pushContext.pushOrigin, pushContext.pushDestination, pushContext.pushDestinationOnNavigationGrid);
                        }
                        else
                        {
                            Debug.LogError("You can only push a character with locomotion component");
                        }
                    }
                    else
                    {
                        Debug.LogError("You can only push a character");
                    }
                }

                // Example: targets pushed 2, 2 and 3 cells show "2-3", while three 2-cell pushes
                // show "2".
                if (min == max)
                {
                    previewContext?.SetSmartStringArg(cellAmountToken, $"{min}");
                }
                else
                {
                    previewContext?.SetSmartStringArg(cellAmountToken, $"{min}-{max}");
                }
            }
            else
            {
                // With no targets, the amount is still evaluated against a null target when the
                // preview asks for description arguments. A missing blackboard value leaves the
                // token at its empty value.
                if(previewContext != null && previewContext.PrepareSmartStringArgs)
                {
                    try
                    {
                        previewContext.SetSmartStringArg(cellAmountToken, cellAmount.Evaluate(() => new CardTargetExpressionContext(effectContext, Target.nullTarget)));
                    }
                    catch(CardEffectContext.BlackBoardValueNotFoundException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Gives the direction from the card user to the target on the horizontal plane. Each
        /// position is taken from that side's underlying cell nearest to the other side, and y is
        /// zeroed before normalising. Equal positions give a zero vector, because
        /// Vector3.normalized returns zero for near-zero vectors.
        /// </summary>
        private Vector3 ComputePushDirection(ICharacter cardUser, Target target)
        {
            var targetCurrentCell = target.cell.GetClosestUnderlyingCell(cardUser.NavigationAnchor.CurrentCell.GetPosition());
            var cardUserCurrentCellOnBase = cardUser.NavigationAnchor.CurrentCell.GetClosestUnderlyingCell(target.cell.GetPosition());
            var pushDirection = targetCurrentCell.GetPosition() - cardUserCurrentCellOnBase.GetPosition();

            pushDirection.y = 0.0f;
            pushDirection = pushDirection.normalized;

            return pushDirection;
        }
    }
}
