/*
 * Builds the list of grid cells an effect touches around a chosen target, following a serialized
 * shape: the target cell alone, a radius, a straight line from the target or from the card user,
 * or a cone in front of the user. ComputeEffectRange gathers cells into one static scratch list,
 * using the CellCollector raycast callback for lines. It then replaces waypoint cells with their
 * underlying cells, can drop the user's own cells, and appends the result to the caller's list.
 * The scratch list and the collector are static and shared by every instance, so one call must
 * finish before the next one starts. PrepareSmartStringArgs only publishes the evaluated range for
 * card text.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EVROLIN;
using EVROLIN.Navigation;
using EVROLIN.Navigation.AStar;
using Cysharp.Threading.Tasks;

namespace CardEngine.CardEffect
{
    [System.Serializable]
    public class EffectRange
    {
        /// <summary>
        /// Picks the shape ComputeEffectRange uses; None keeps the effect on the single target
        /// cell.
        /// </summary>
        private enum RangeType
        {
            None,
            Radius,
            ForwardRaycastFromTarget,
            ForwardRaycastFromCardUser,
            ConeFromCardUser
        }

        [SerializeField] private RangeType rangeType;
        public bool IsSet() => rangeType != RangeType.None;

        [SerializeField] private bool useExpressionForDistanceAlgorithm;
        [SerializeField] private ExpressionEngine.ValueExpression<DistanceAlgorithmExpressionContext, EVROLIN.Navigation.DistanceAlgorithm> distanceAlgorithmExpression = new ExpressionEngine.ValueExpression<DistanceAlgorithmExpressionContext, EVROLIN.Navigation.DistanceAlgorithm>();
        [SerializeField] private EVROLIN.Navigation.DistanceAlgorithm distanceAlgorithm;
        [SerializeField] private ExpressionEngine.IntExpression<CardTargetExpressionContext> effectRange = new ExpressionEngine.IntExpression<CardTargetExpressionContext>();
        /// <summary>
        /// Name of the smart-string argument that PrepareSmartStringArgs fills with the evaluated
        /// range.
        /// </summary>
        [SerializeField] private string effectRangeToken = "effectRange";

        /// <summary>
        /// When set, the card user's own cell is left out of the result.
        /// </summary>
        [SerializeField] private bool excludeSelf;

        /// <summary>
        /// Only read for ForwardRaycastFromCardUser: the ray then ends at the target cell and the
        /// range expression is not evaluated.
        /// </summary>
        [SerializeField] private bool stopAtTarget;

        /// <summary>
        /// False for None and for a user ray that stops at the target, the two cases where
        /// ComputeEffectRange never evaluates effectRange, so no range value is shown in text.
        /// </summary>
        private bool UseEffectRange()
        {
            return rangeType != RangeType.None && (rangeType != RangeType.ForwardRaycastFromCardUser || !stopAtTarget);
        }

        public static implicit operator bool(EffectRange range)
        {
            return range.rangeType != RangeType.None;
        }

        public void PrepareSmartStringArgs(CardEffectContext effectContext, PreviewContext previewContext)
        {
            if (previewContext != null && previewContext.PrepareSmartStringArgs && UseEffectRange())
            {
                // Evaluated with Target.nullTarget because card text is prepared without a chosen
                // target, so an expression that reads the target sees the null target here.
                int range = effectRange.Evaluate(new ExpressionEngine.ContextAllocator<CardTargetExpressionContext>(() => new CardTargetExpressionContext(effectContext, Target.nullTarget)));
                previewContext.SetSmartStringArg(effectRangeToken, range);
            }
        }

        /// <summary>
        /// Appends to affectedCells without clearing it, so a caller can collect the ranges of
        /// several targets into one list.
        /// </summary>
        public void ComputeEffectRange( CardEffectContext effectContext, Target target, List<EVROLIN.Navigation.NavigationNode> affectedCells)
        {
            // With no shape, the target cell is used as it is, without waypoint expansion, and is
            // skipped only when excludeSelf is set and it is the user's cell.
            if ( rangeType == RangeType.None)
            {
                if (!excludeSelf || target.cell != effectContext.CardUser.NavigationAnchor.CurrentCell)
                {
                    affectedCells.Add(target.cell);
                }
                return;
            }

            adjancentCells.Clear();

            if ( rangeType == RangeType.Radius)
            {
                // Evaluated for each target, so the radius can depend on the chosen target.
                int range = effectRange.Evaluate(new ExpressionEngine.ContextAllocator<CardTargetExpressionContext>(()=> new CardTargetExpressionContext(effectContext, target)));

                var distanceAlgorithm = this.distanceAlgorithm;
                if (useExpressionForDistanceAlgorithm)
                {
                    distanceAlgorithm = distanceAlgorithmExpression.Evaluate(new ExpressionEngine.ContextAllocator<DistanceAlgorithmExpressionContext>(
                        ()=> new DistanceAlgorithmExpressionContext(effectContext, target)));
                }

                // The radius is passed minus one, so a range of 3 asks for distance 2 around the
                // target cell.
                target.cell.GetAdjancentCells(range-1, adjancentCells, distanceAlgorithm);
            }
            else if ( rangeType == RangeType.ForwardRaycastFromTarget || rangeType == RangeType.ForwardRaycastFromCardUser )
            {
                var navigationGridComponent = effectContext.CardUser.NavigationAnchor.NavigationGridComponent;
                var referenceTransform = navigationGridComponent.transform;

                // Direction from the user's cell to the target, expressed in the grid's local
                // space so that it can be matched to a grid direction.
                var raycastDirection = referenceTransform.InverseTransformDirection(target.cell.GetPosition() - effectContext.CardUser.NavigationAnchor.CurrentCell.GetPosition()).normalized;

                // The target cell goes in first, so both line modes include it even when the ray
                // adds nothing.
                adjancentCells.Add(target.cell);

                var raycastOriginCell = rangeType == RangeType.ForwardRaycastFromTarget
                                            ? target.cell : effectContext.CardUser.NavigationAnchor.CurrentCell;

                // The ray runs from the user's cell to the target cell, and the collector records
                // each cell it crosses.
                if ( rangeType == RangeType.ForwardRaycastFromCardUser && stopAtTarget)
                {
                    cellCollector.Prepare(navigationGridComponent, adjancentCells);
                    navigationGridComponent.Raycast(raycastOriginCell.GetPosition(), raycastOriginCell,
                        target.cell.GetPosition(), target.cell, cellCollector);
                }
                else
                {
                    int raycastDistance = effectRange.Evaluate(new ExpressionEngine.ContextAllocator<CardTargetExpressionContext>(()=>  new CardTargetExpressionContext(effectContext, target)));
                    // From the target, the target cell is already in the list, so one step less is
                    // asked: a range of 3 asks the ray for 2 steps beyond the target.
                    int maxDistance = rangeType == RangeType.ForwardRaycastFromTarget ? raycastDistance - 1 : raycastDistance;
                    cellCollector.Prepare(navigationGridComponent, adjancentCells);
                    // FindMatchingDirection turns the direction vector into the grid direction
                    // that the ray follows.
                    navigationGridComponent.ForwardRaycast(raycastOriginCell,EVROLIN.Navigation.GridNode.FindMatchingDirection(raycastDirection, float.MaxValue),maxDistance, cellCollector);
                }
            }
            else if ( rangeType == RangeType.ConeFromCardUser )
            {
                var range = effectRange.Evaluate(new ExpressionEngine.ContextAllocator<CardTargetExpressionContext>(()=> new CardTargetExpressionContext(effectContext, target)));
                var navigationGridComponent = effectContext.CardUser.NavigationAnchor.NavigationGridComponent;

                // Steps a position along lineDirection by one cell size, numberOfCell times, and
                // adds each valid cell not yet in the list; the starting position itself is never
                // checked.
                void CollectCellsInLine(Vector3 startingPosition, Vector3 lineDirection, int numberOfCell, List<EVROLIN.Navigation.NavigationNode> cells)
                {
                    var checkedPosition = startingPosition;
                    for (int i = 0; i < numberOfCell; i++)
                    {
                        checkedPosition += lineDirection * navigationGridComponent.CellSize;
                        var node = navigationGridComponent.FindNodeFromPosition(checkedPosition);
                        // Positions that fall outside the grid give NavigationNode.invalid and are
                        // skipped.
                        if ( node != EVROLIN.Navigation.NavigationNode.invalid && !cells.Contains(node))
                        {
                            cells.Add(node);
                        }
                    }
                }

                var referenceTransform = effectContext.CardUser.NavigationAnchor.NavigationGridComponent.transform;

                var raycastDirection = referenceTransform.InverseTransformDirection(target.cell.GetPosition() - effectContext.CardUser.NavigationAnchor.CurrentCell.GetPosition()).normalized;

                adjancentCells.Add(target.cell);

                // The user-to-target direction is matched to a grid direction, and that
                // direction's vector at the user's cell becomes the cone's axis.
                var cardUserDirection = EVROLIN.Navigation.GridNode.FindMatchingDirection(raycastDirection, float.MaxValue);

                var currentNavigationNode = effectContext.CardUser.NavigationAnchor.CurrentCell;
                Vector3 startingCenterPos = currentNavigationNode.GetPosition();
                Vector3 centralLineDirection = currentNavigationNode.GetDirection((EVROLIN.Navigation.GridNode.Direction)cardUserDirection);

                // With Unity's Y-up axes, the axis crossed with up points left and up crossed with
                // the axis points right.
                Vector3 leftDirection = Vector3.Cross( centralLineDirection, Vector3.up).normalized;
                Vector3 rightDirection = Vector3.Cross(Vector3.up, centralLineDirection).normalized;

                // center line
                CollectCellsInLine(startingCenterPos, centralLineDirection, range, adjancentCells);

                // Each pair of side lines lies one cell further out and one cell further forward,
                // and is two cells shorter. With range 5 the center line covers steps 1 to 5, the
                // first side lines steps 1 to 4 and the second side lines steps 2 to 3. Because
                // range/2 rounds down, range 1 gives only the center line.
                for (int i= 0; i < range/2; i++)
                {
                    var numberInLine = range - (i * 2 + 1);
                    CollectCellsInLine(startingCenterPos + (i * navigationGridComponent.CellSize * centralLineDirection) + (i + 1) * leftDirection * navigationGridComponent.CellSize, centralLineDirection, numberInLine, adjancentCells); // left line
                    CollectCellsInLine(startingCenterPos + (i * navigationGridComponent.CellSize * centralLineDirection) + (i + 1) * rightDirection * navigationGridComponent.CellSize, centralLineDirection, numberInLine, adjancentCells); // right line
                }
            }
            
            // The count is taken before the loop, so underlying cells appended during it are not
            // expanded again.
            int cellCount = adjancentCells.Count;
            for (int i = 0; i < cellCount; i++)
            {
                var cell = adjancentCells[i];
                if (cell.IsWaypoint())
                {
                    // The pooled list goes back to the pool at the end of each iteration.
                    using var pooledCells = UnityEngine.Pool.CollectionPool<List<EVROLIN.Navigation.NavigationNode>, EVROLIN.Navigation.NavigationNode>.Get(out var list);
                    cell.GetUnderlyingCells(list);
                    foreach (var linkCell in list)
                    {
                        if (!adjancentCells.Contains(linkCell))
                        {
                            adjancentCells.Add(linkCell);
                        }
                    }
                }
            }

            // Waypoints are dropped once their underlying cells are in, so they never reach the
            // caller.
            adjancentCells.RemoveAll(cell=>cell.IsWaypoint());

            if (excludeSelf)
            {
                using var pooledCells = UnityEngine.Pool.CollectionPool<List<EVROLIN.Navigation.NavigationNode>, EVROLIN.Navigation.NavigationNode>.Get(out var list);
                
                var cardUserCell = effectContext.CardUser.NavigationAnchor.CurrentCell;
                // Every cell that the user's cell reports through GetUnderlyingCells is removed
                // from the result.
                cardUserCell.GetUnderlyingCells(list);
                foreach (var cell in list)
                {
                    adjancentCells.Remove(cell);
                }
            }
            
            affectedCells.AddRange(adjancentCells);
        }

        /// <summary>
        /// One collector is shared by all instances, so Prepare must be called right before each
        /// raycast.
        /// </summary>
        private static readonly CellCollector cellCollector = new CellCollector();
        /// <summary>
        /// Raycast callback that records each destination cell crossed into the list given to
        /// Prepare.
        /// </summary>
        private class CellCollector : ICanCrossPredicate
        {
            public List<EVROLIN.Navigation.NavigationNode> cellCollected;
            EVROLIN.Navigation.NavigationGridComponentBase navigationGridComponent;
            /// <summary>
            /// With a null list the collector only checks validity and records nothing.
            /// </summary>
            public void Prepare(EVROLIN.Navigation.NavigationGridComponentBase navigationGridComponent, List<EVROLIN.Navigation.NavigationNode> cellCollected = null)
            {
                this.cellCollected = cellCollected;
                this.navigationGridComponent = navigationGridComponent;
            }

            public bool Invoke(EVROLIN.Navigation.GridNodeID origin, EVROLIN.Navigation.GridNodeID destination)
            {
                var node = navigationGridComponent.GetNavigationNode(destination);
                // An invalid cell reports the step as not crossable.
                if (!node.IsValid())
                {
                    return false;
                }
                if (cellCollected != null && !cellCollected.Contains(node))
                {
                    cellCollected.Add(node);
                }

                return true;
            }
        }

        /// <summary>
        /// Shared scratch list reused by every ComputeEffectRange call; its contents hold only
        /// until the next call.
        /// </summary>
        private static readonly List<EVROLIN.Navigation.NavigationNode> adjancentCells = new List<EVROLIN.Navigation.NavigationNode>();

        /// <summary>
        /// Expression context for choosing the distance algorithm, exposing both algorithm values
        /// so that an expression can return one by name.
        /// </summary>
        public class DistanceAlgorithmExpressionContext : CardTargetExpressionContext
        {
            public DistanceAlgorithmExpressionContext(CardEffectContextBase context, Target target) : base(context, target)
            {
            }

            public EVROLIN.Navigation.DistanceAlgorithm ManhatanDistanceAlgorithm => EVROLIN.Navigation.DistanceAlgorithm.ManhatanDistance;
            public EVROLIN.Navigation.DistanceAlgorithm ChessBoardDistanceAlgorithm => EVROLIN.Navigation.DistanceAlgorithm.ChessBoardDistance;
        }
    }
}
