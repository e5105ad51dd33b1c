/*
 * Card effect that moves the card user away from the battle characters that match a filter.
 * ComputeFleeDestination gathers those characters' cells and asks the grid for a path from the
 * user to the first cell farther than the evaluated distance from all of them. The last cell of
 * that path becomes the destination. DoMove sends the user there and fires monster-move triggers,
 * and OnApplyEffect waits for the walk to end before reporting the position change. When there is
 * no target or no path, the user stays where it is.
 */
using Cysharp.Threading.Tasks;
using Helpers;
using System.Collections.Generic;
using UnityEngine;
using EVROLIN.Navigation;
using System.Threading;
using CardEngine.CardEffect.Triggers;
using UnityEngine.Pool;
using EVROLIN;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class Flee : CardEffectBase, IMonsterEffect
    {
        [SerializeField] ExpressionEngine.IntExpression<CardEffectExpressionContext> distance = new ();
        [SerializeField] CharacterFilter fleeFromFilter;
        [SerializeField] bool forceRun = true;

        public override bool SupportPreview => true;
        /// <summary>
        /// The effect is skipped when the card user is dead.
        /// </summary>
        public override bool PlayWithDeadCardUser => false;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // The text of a card shown with no user has no one to move.
            if (effectContext.CardUser == null)
            {
                return;
            }
            var destination = ComputeFleeDestination(effectContext, out var fleeRotation);
            // Equal cells mean there is no target, no path, or a path that ends where the user
            // stands; then nothing moves and no position change is reported.
            if ( destination != effectContext.CardUser.NavigationAnchor.CurrentCell)
            {
                await DoMove(effectContext, previewContext, effectContext.CardUser, destination, fleeRotation, cancellationToken);
                
                // In immediate mode the walk is not waited for.
                if (!effectContext.immediate && effectContext.CardUser is Character character)
                {
                    await UniTask.WaitWhile(() => character.IsFollowingPath(), PlayerLoopTiming.Update,
                        cancellationToken);
                }
                effectContext.CardUser?.OnPositionChangedByCard();
            }
        }

        private NavigationNode ComputeFleeDestination(CardEffectContext effectContext, out Quaternion fleeRotation)
        {
            // The pooled list goes back when the method exits, after the predicate has finished
            // using it.
            using var pool = UnityEngine.Pool.CollectionPool<List<EVROLIN.Navigation.NavigationNode>, EVROLIN.Navigation.NavigationNode>.Get(out var fleeTargets);
            
            fleeTargets.Clear();
            
            CollectFleeTargets(effectContext, fleeTargets);

            if (fleeTargets == null || fleeTargets.Count == 0)
            {
                fleeRotation = Quaternion.identity;
                return effectContext.CardUser.NavigationAnchor.CurrentCell;
            }

            int fleeDistance = distance.Evaluate(new ExpressionEngine.ContextAllocator<CardEffectExpressionContext>(() => new CardEffectExpressionContext(effectContext)));
            var navigationGridComponent = effectContext.CardUser.NavigationAnchor.NavigationGridComponent;

            // The shared predicate keeps this list and distance until the next Prepare.
            fleePositionPredicate.Prepare(effectContext, fleeDistance, fleeTargets);

            // Searches from the user's cell for the first cell the predicate accepts, walking only
            // over the user's walkable flags.
            var path = navigationGridComponent.FindPathWithPredicate(effectContext.CardUser.NavigationAnchor.CurrentCell, fleePositionPredicate,
                effectContext.CardUser.NavigationContext.WalkableFlags);

            if ( path == null || path.Count == 0)
            {
                fleeRotation = Quaternion.identity;
                return effectContext.CardUser.NavigationAnchor.CurrentCell;
            }

            // The rotation turns the user at the destination toward the first flee target,
            // flattened to the horizontal plane.
            var fleeDirection = fleeTargets[0].GetPosition() - path[^1].GetPosition();
            fleeDirection.y = 0.0f;
            fleeDirection.Normalize();
            fleeRotation = Quaternion.LookRotation(fleeDirection);
            return path[^1];
        }

        /// <summary>
        /// One predicate instance is shared by all Flee effects and is set up by Prepare before
        /// each search.
        /// </summary>
        private static readonly IsValidFleePositionPredicate fleePositionPredicate = new();
        private class IsValidFleePositionPredicate : IPredicate<EVROLIN.Navigation.NavigationNode>
        {
            private List<EVROLIN.Navigation.NavigationNode> fleeTargets;
            private EVROLIN.Navigation.NavigationGridComponentBase navigationGridComponent;
            int fleeDistance;
            
            public void Prepare( CardEffectContext effectContext, int fleeDistance, List<EVROLIN.Navigation.NavigationNode> fleeTargets)
            {
                this.navigationGridComponent = effectContext.CardUser.NavigationAnchor.NavigationGridComponent;
                this.fleeTargets = fleeTargets;
                this.fleeDistance = fleeDistance;
            }
            
            /// <summary>
            /// Accepts a cell only if its Manhattan distance in cells to every flee target is
            /// greater than fleeDistance. With a distance of 2, a cell two cells from any target is
            /// refused, and three cells is the nearest accepted. The grid's configurable distance
            /// algorithm is not used here.
            /// </summary>
            public bool Invoke(EVROLIN.Navigation.NavigationNode cell)
            {
                foreach (var fleeFromNode in fleeTargets)
                {
                    if (navigationGridComponent.ComputeManhatanDistance(fleeFromNode, cell, EVROLIN.Navigation.DistanceUnit.Cells) <= fleeDistance)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Adds the current cell of each battle character matching fleeFromFilter.
        /// </summary>
        void CollectFleeTargets(CardEffectContext effectContext, List<EVROLIN.Navigation.NavigationNode> fleeTargets)
        {
            var battleCharacters = effectContext.BattleManager.BattleCharacters;
            foreach (var battleCharacter in battleCharacters)
            {
                if (battleCharacter.MatchFilter(fleeFromFilter))
                {
                    fleeTargets.Add(battleCharacter.NavigationAnchor.CurrentCell);
                }
            }
        }

        async UniTask DoMove(CardEffectContext effectContext, PreviewContext previewContext,
            ICharacter characterToMove, NavigationNode destination, Quaternion rotation,
            CancellationToken cancellationToken)
        {
            // Stays -1 when the destination is invalid or blocked, which is then also logged as a
            // missing path.
            int movement = -1;

            if (destination.IsValid() && !destination.IsBlockedByAnAnchor())
            {
                // The value MoveTo returns is reduced by one, so a return of 0 is treated like no
                // path found.
                movement = characterToMove.MoveTo(destination, rotation, null, forceRun) - 1;
            }
            else
            {
                Debug.LogError("The target cell is blocked by an anchor");
            }

            if (movement < 0)
            {
                Debug.LogError("Can't find a path to the target cell");
            }
            else
            {
                // Only monsters with a locomotion component raise OnMonsterMove, which carries the
                // planned movement trajectory to the triggered effects.
                if ( characterToMove.MatchFilter(CharacterFilter.Monster) && characterToMove.TryGetComponent(out LocomotionComponent locomotionComponent) )
                {
                    var triggerData = TriggerPool.Acquire<OnMonsterMove>().Init(characterToMove, locomotionComponent.GetMovementTrajectory());
                    await effectContext.BattleManager.ApplyTriggeredEffects(triggerData, effectContext, cancellationToken);
                    // Released only after the triggered effects have been awaited, so they can
                    // read it until then.
                    TriggerPool.Release(triggerData);
                }
            }
        }
    }
}
