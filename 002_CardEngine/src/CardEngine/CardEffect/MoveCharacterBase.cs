/*
 * Holds the shared movement logic for card effects that relocate a character. DoMove picks one
 * case: a teleporting mover is rejected, a mover already on the destination travels 0, a blocked
 * or invalid destination is refused or handled by moving to the occupant, and otherwise a path is
 * found. It works out a distance in cells, then can spend movement points and write that distance
 * to the blackboard. Pathed moves can be cut to the movement range and trimmed away from reserved
 * or occupied end cells, and moving monsters fire an OnMonsterMove trigger. Finally it either
 * awaits the end of path following or hooks a one-shot listener, so OnPositionChangedByCard runs
 * after the move.
 */
using Cysharp.Threading.Tasks;
using GameplayAttributes;
using EVROLIN;
using EVROLIN.Navigation;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace CardEngine.CardEffect
{
    public abstract class MoveCharacterBase : CardEffectBase
    {
        [SerializeField] bool waitForCompletion = true;
        [SerializeField] bool allowCellsWithCharacter = false;
        /// <summary>
        /// allowPartialPathWhenOccupied changes three things: an occupied destination is pathed to
        /// instead of refused, ReservedDestination cells become walkable during pathfinding, and
        /// trailing reserved or anchor-blocked cells are trimmed off the path.
        /// </summary>
        [SerializeField] bool allowPartialPathWhenOccupied = false;
        [SerializeField] bool restrictToMovementRange = false;
        [SerializeField] bool consumeMovementPoints = false;
        [SerializeField] bool forceRun = false;

        /// <summary>
        /// Blackboard key that receives the distance traveled; null turns the write off.
        /// </summary>
        [SerializeField] string blackBoardValueDistanceTraveled = null;

        /// <summary>
        /// Trims the path in place. It first cuts it to maxLength, where a negative value means no
        /// cap. It then walks back from the end, removing cells that have any of cellFlags and, if
        /// trimCellBlocksByAnchors is set, cells blocked by an anchor, stopping at the first cell
        /// it keeps. Example: a 6-cell path with maxLength 4 keeps cells 0-3; if cell 3 is reserved
        /// and cell 2 is clear, cells 0-2 remain.
        /// </summary>
        private static void TrimPath(List<NavigationNode> path, int maxLength = -1, CellFlags cellFlags = CellFlags.None, bool trimCellBlocksByAnchors = false)
        {
            if (path == null) return;

            if (maxLength >= 0 && path.Count > maxLength)
            {
                path.RemoveRange(maxLength, path.Count - maxLength);
            }
            if (cellFlags != CellFlags.None || trimCellBlocksByAnchors)
            {
                for (int i = path.Count - 1; i >= 0; i--)
                {
                    if (path[i].HasAnyFlags(cellFlags))
                    {
                        path.RemoveAt(i);
                    }
                    else
                    {
                        if (!trimCellBlocksByAnchors) break;
                        if (!path[i].IsBlockedByAnAnchor()) break;
                        path.RemoveAt(i);
                    }
                }
            }
        }

        protected async UniTask DoMove(CardEffectContext effectContext, ICharacter characterToMove, NavigationNode destination, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // -1 means no move was made; it stays -1 for teleporting characters and for a blocked
            // destination when allowCellsWithCharacter is off.
            int distanceTraveled = -1;
            if (characterToMove.LocomotionStyle == LocomotionStyle.Teleport)
            {
                Debug.LogError("MoveCharacter effect cannot be used with a character that teleport (not implemented yet)");
            }
            else if (destination.IsValid() && characterToMove.NavigationAnchor.CurrentCell == destination)
            {
                distanceTraveled = 0;
            }
            else if (!destination.IsValid() || (!allowPartialPathWhenOccupied && destination.IsBlockedByAnAnchor()))
            {
                if (allowCellsWithCharacter)
                {
                    var characterOnNode = destination.FindFirstAnchorsWithComponent<ICharacter>();
                    // Both move calls subtract one from their result to get distanceTraveled, so a
                    // result of 0 gives -1 and is treated as no path.
                    distanceTraveled = characterToMove.MoveToCharacter(characterOnNode, null, forceRun) - 1;
                    if (characterToMove.MatchFilter(CharacterFilter.Monster))
                    {
                        Debug.LogError("MoveCharacter effect with allowCellsWithCharacter is not triggering OnMonsterMove yet");
                    }
                }
                else
                {
                    Debug.LogError("The target cell is blocked by an anchor");
                }
            }
            else
            {
                var pathfindingFlags = characterToMove.NavigationContext.WalkableFlags;
                if(allowPartialPathWhenOccupied)
                {
                    // Reserved destination cells are made walkable so the path can run into the
                    // occupied area; TrimPath then strips them from the end.
                    pathfindingFlags = pathfindingFlags | CellFlags.ReservedDestination;
                }
                var desiredPath = characterToMove.NavigationAnchor.NavigationGridComponent.FindPath(characterToMove.NavigationAnchor.CurrentCell, destination, pathfindingFlags);

                // -1 means TrimPath applies no length cap; with a movement range of 3, only the
                // first 3 path nodes are kept.
                var maxTileToTravel = restrictToMovementRange ? characterToMove.AttributesComponent.GetCurrentValue(GlobalSettings.GameplayAttributes.movementRange) : -1;
                TrimPath(desiredPath, maxTileToTravel, allowPartialPathWhenOccupied ? CellFlags.ReservedDestination : CellFlags.None, allowPartialPathWhenOccupied);

                // The preview shows the trimmed path, which is the path passed to MoveTo.
                previewContext?.AddPathPreview(desiredPath);

                distanceTraveled = characterToMove.MoveTo(destination, null, null, forceRun, desiredPath) - 1;
                if (characterToMove.MatchFilter(CharacterFilter.Monster))
                {
                    // Only monsters fire OnMonsterMove, carrying the trimmed path. Its effects are
                    // awaited before the distance is recorded, and the pooled trigger is released
                    // even if they throw or are cancelled.
                    var triggerData = Triggers.TriggerPool.Acquire<Triggers.OnMonsterMove>().Init(characterToMove, desiredPath);
                    try
                    {
                        await effectContext.BattleManager.ApplyTriggeredEffects(triggerData, effectContext, cancellationToken);
                    }
                    finally
                    {
                        Triggers.TriggerPool.Release(triggerData);
                    }
                }
            }

            // With partial paths allowed, a negative distance is not logged; it never goes to the
            // movement points or the blackboard.
            if (distanceTraveled < 0)
            {
                if (!allowPartialPathWhenOccupied)
                {
                    Debug.LogError("Can't find a path to the target cell");
                }
            }
            else
            {
                if(consumeMovementPoints)
                {
                    // Movement points are taken away: a 3-cell move adds -3.
                    effectContext.BattleManager.AddMovementPoints(-distanceTraveled);
                }

                if(blackBoardValueDistanceTraveled != null)
                {
                    effectContext.AddValueToBlackBoard(blackBoardValueDistanceTraveled, distanceTraveled);
                }
            }

            // In immediate mode, or when the mover is not a Character, the position change is
            // reported at once without waiting.
            if (!effectContext.immediate && characterToMove is Character character)
            {
                if (waitForCompletion)
                {
                    // Polls every frame until path following ends; cancelling throws out of the
                    // wait and skips the notification.
                    await UniTask.WaitWhile(() => character.IsFollowingPath(), cancellationToken: cancellationToken);
                    characterToMove.OnPositionChangedByCard();
                }
                else
                {
                    if (character.TryGetComponent<LocomotionComponent>(out var locomotionComponent))
                    {
                        // The delegate is declared before it is assigned so it can remove itself,
                        // which makes the notification fire once. A character without a
                        // LocomotionComponent gets no notification in this branch.
                        UnityAction<GameObject> onComplete = null;
                        onComplete = obj =>
                        {
                            locomotionComponent.onFollowPathComplete.RemoveListener(onComplete);
                            characterToMove.OnPositionChangedByCard();
                        };
                        locomotionComponent.onFollowPathComplete.AddListener(onComplete);
                    }
                }
            }
            else
            {
                characterToMove?.OnPositionChangedByCard();
            }
        }
    }
}
