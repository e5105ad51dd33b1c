/*
 * Card effect that toggles vegetation on targeted cells: cells that already have vegetation lose
 * it, and other cells get the vegetation prefab placed on the world map. With
 * tryConnectToExistingVegetation, CollectTargetCells chooses the cells. It either removes
 * vegetation when any target has it, or grows a path from each target to existing vegetation. In
 * preview both lists are only highlighted. In a non-immediate run, removals happen first, then
 * cells grow one by one a quarter second apart.
 */
using CardEngine.CardEffect.Triggers;
using Cysharp.Threading.Tasks;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.Navigation;
using EVROLIN.WorldMap;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class Grow : CardEffectBase
    {
        public override bool SupportPreview => true;

        [SerializeField] GameObject vegetationPrefab;
        [SerializeField] bool tryConnectToExistingVegetation = true;

        protected override async UniTask OnApplyEffect(CardEffectContext effectContext, PreviewContext previewContext, CancellationToken cancellationToken = default)
        {
            // Both lists come from the collection pool and go back when the method ends.
            using var unspawnTargetPool = UnityEngine.Pool.CollectionPool<List<EVROLIN.Navigation.NavigationNode>, EVROLIN.Navigation.NavigationNode>.Get(out var unspawnTarget);

            using var spawnTargetPool = UnityEngine.Pool.CollectionPool<List<EVROLIN.Navigation.NavigationNode>, EVROLIN.Navigation.NavigationNode>.Get(out var spawnTarget);
            
            if (tryConnectToExistingVegetation)
            {
                // CollectTargetCells fills unspawnTarget with cells to clear and spawnTarget with
                // cells to grow.
                CollectTargetCells(effectContext, unspawnTarget, spawnTarget);
            }
            else if (effectContext.targets != null)
            {
                foreach (var target in effectContext.targets.targets)
                {
                    // Here too unspawnTarget holds the cells that already have vegetation, and those
                    // are removed below.
                    if (target.cell.HasFlag(CellFlags.Vegetation))
                    {
                        unspawnTarget.Add(target.cell);
                    }
                    else
                    {
                        spawnTarget.Add(target.cell);
                    }
                }
            }

            // Preview marks the cells to clear and the cells to grow alike, and changes nothing.
            if (previewContext != null)
            {
                foreach (var node in unspawnTarget)
                {
                    previewContext.AddRangePreview(node);
                }
                foreach (var node in spawnTarget)
                {
                    previewContext.AddRangePreview(node);
                }
            }
            else
            {
                // In immediate mode without a preview, no vegetation is added or removed.
                if (!effectContext.immediate)
                {
                    foreach (var target in unspawnTarget)
                    {
                        // The vegetation object on the cell is returned to its pool instead of
                        // being destroyed.
                        var vegetationAnchor = target.FindFirstAnchorsWithComponent<VegetationComponent>();
                        if (vegetationAnchor.TryGetComponent(out PoolablePrefab poolable))
                        {
                            poolable.ReturnToPool();
                        }
                        else
                        {
                            Debug.LogError("Trying to unspawn a gao with not poolable prefab");
                        }
                    }

                    var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
                    foreach (var target in spawnTarget)
                    {
                        // Each placement waits 0.25 seconds before the next one, and the
                        // cancellation token can end the wait early.
                        worldMap.AddPrefabToWorldMap(vegetationPrefab, target.GetPosition(), target.GetRotation(), true);
                        await UniTask.Delay(TimeSpan.FromSeconds(0.25), cancellationToken: cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Fills unspawnTarget with targets that already have vegetation, and fills spawnTarget
        /// only when there are none, so one use either clears or grows, never both.
        /// </summary>
        protected void CollectTargetCells(CardEffectContext effectContext, List<EVROLIN.Navigation.NavigationNode> unspawnTarget, List<EVROLIN.Navigation.NavigationNode> spawnTarget)
        {
            if (effectContext.targets != null)
            {
                foreach (var target in effectContext.targets.targets)
                {
                    if (target.cell.HasFlag(CellFlags.Vegetation))
                    {
                        unspawnTarget.Add(target.cell);
                    }
                }

                if (unspawnTarget.Count == 0)
                {
                    foreach (var target in effectContext.targets.targets)
                    {
                        var character = target.cell.FindFirstAnchorsWithComponent<ICharacter>();

                        // A cell that holds a hero gets vegetation at once, with no neighbour
                        // check.
                        if (character != null && character.MatchFilter(CharacterFilter.Hero))
                        {
                            spawnTarget.Add(target.cell);
                        }
                        else
                        {
                            // Get all the 4 cell around the target
                            bool targetHaveVegetationAround = false;
                            for (int i = 0; i < target.cell.GetNeighboorsCount(); ++i)
                            {
                                // One neighbour with vegetation is enough for the target to grow
                                // in place.
                                if (target.cell.GetNeighboor(i) is var neighboor && neighboor.IsValid() && neighboor.HasFlag(CellFlags.Vegetation))
                                {
                                    targetHaveVegetationAround = true;
                                    break;
                                }
                            }
                            if (targetHaveVegetationAround)
                            {
                                spawnTarget.Add(target.cell);
                            }
                            else
                            {
                                // Otherwise find a path to a cell next to existing vegetation
                                var path = effectContext.BattleManager.NavigationGridComponent.FindPathWithPredicate( target.cell, destinationReachPredicate, CellFlags.Monster, null, -1, null, null, true);
                                foreach (var pathCell in path)
                                {
                                    // Path cells that already have vegetation are skipped, so the
                                    // new cells join the target to the existing vegetation.
                                    if ( !pathCell.HasFlag(CellFlags.Vegetation))
                                    {
                                        spawnTarget.Add(pathCell);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Stateless predicate shared by every Grow effect.
        /// </summary>
        private static readonly DestinatinReachPredicate destinationReachPredicate = new();
        private class DestinatinReachPredicate : IPredicate<NavigationNode>
        {
            /// <summary>
            /// True when any valid neighbour of the cell has vegetation; a cell with no neighbours
            /// is refused.
            /// </summary>
            public bool Invoke(NavigationNode navigationNode)
            {
                for (int i = 0; i < navigationNode.GetNeighboorsCount(); ++i)
                {
                    if (navigationNode.GetNeighboor(i) is var neighboor)
                    {
                        if (neighboor.IsValid() && neighboor.HasFlag(CellFlags.Vegetation))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }
    }
}
