using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// A grid of width x length square cells on the local x/z plane of its transform (scale is
    /// ignored); cell (0, 0) is centred on the transform. Cells not listed in cells have height 0
    /// and no flags.
    /// </summary>
    public class NavigationGridComponentBase : MonoBehaviour
    {
        [SerializeField] private int width = 6;
        [SerializeField] private int length = 6;
        [SerializeField] private float cellSize = 1.0f;
        [SerializeField] private List<GridNode> cells = new List<GridNode>();

        private GridNode[] nodes;

        public float CellSize => cellSize;

        protected virtual void Awake()
        {
            Initialize(width, length, cellSize, cells);
        }

        /// <summary>
        /// Rebuilds the grid; cells gives the cells that have a height or flags.
        /// </summary>
        public void Initialize(int width, int length, float cellSize, List<GridNode> cells)
        {
            this.width = width;
            this.length = length;
            this.cellSize = cellSize;
            this.cells = cells;
            nodes = new GridNode[width * length];
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = new GridNode(i % width, i / width);
            }
            foreach (var cell in cells)
            {
                nodes[cell.ID.y * width + cell.ID.x] = cell;
            }
        }

        private bool IsInside(GridNodeID id) => id.x >= 0 && id.x < width && id.y >= 0 && id.y < length;

        internal GridNode GetGridNode(GridNodeID id) => nodes[id.y * width + id.x];

        public NavigationNode GetNavigationNode(GridNodeID id)
        {
            return IsInside(id) ? new NavigationNode(this, id) : NavigationNode.invalid;
        }

        private GridNodeID FindNodeIDFromPosition(Vector3 position)
        {
            var localPosition = transform.InverseTransformDirection(position - transform.position);
            return new GridNodeID(Mathf.RoundToInt(localPosition.x / cellSize), Mathf.RoundToInt(localPosition.z / cellSize));
        }

        public NavigationNode FindNodeFromPosition(Vector3 position)
        {
            return GetNavigationNode(FindNodeIDFromPosition(position));
        }

        /// <summary>
        /// The cell nearest the position that the context may walk on and, with onlyFreeCells,
        /// that no anchor blocks; invalid when there is none.
        /// </summary>
        public NavigationNode FindClosestNodeFromPosition(Vector3 position, NavigationContext navigationContext, bool onlyFreeCells)
        {
            var closest = NavigationNode.invalid;
            float closestDistance = float.MaxValue;
            foreach (var node in nodes)
            {
                var cell = new NavigationNode(this, node.ID);
                float distance = (cell.GetPosition() - position).sqrMagnitude;
                if (distance < closestDistance && cell.IsWalkable(navigationContext.WalkableFlags) && !(onlyFreeCells && cell.IsBlockedByAnAnchor()))
                {
                    closest = cell;
                    closestDistance = distance;
                }
            }
            return closest;
        }

        public float ComputeManhatanDistance(NavigationNode cellA, NavigationNode cellB, DistanceUnit distanceUnit)
        {
            return Mathf.Abs(cellA.ID.x - cellB.ID.x) + Mathf.Abs(cellA.ID.y - cellB.ID.y);
        }

        /// <summary>
        /// A* over the four neighbours, each step costing 1. The path runs from start to
        /// destination, both included; null when the destination cannot be reached. The start
        /// cell need not be walkable.
        /// </summary>
        public List<NavigationNode> FindPath(NavigationNode start, NavigationNode destination, CellFlags walkableFlags)
        {
            var costs = new int[nodes.Length];
            var previous = new int[nodes.Length];
            for (int i = 0; i < costs.Length; i++)
            {
                costs[i] = int.MaxValue;
            }
            var open = new List<NavigationNode> { start };
            costs[start.ID.y * width + start.ID.x] = 0;

            while (open.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < open.Count; i++)
                {
                    if (EstimateCost(open[i], destination, costs) < EstimateCost(open[best], destination, costs))
                    {
                        best = i;
                    }
                }
                var current = open[best];
                open.RemoveAt(best);
                int currentIndex = current.ID.y * width + current.ID.x;

                if (current == destination)
                {
                    var path = new List<NavigationNode> { current };
                    for (int index = currentIndex; index != start.ID.y * width + start.ID.x; index = previous[index])
                    {
                        path.Add(GetNavigationNode(new GridNodeID(previous[index] % width, previous[index] / width)));
                    }
                    path.Reverse();
                    return path;
                }

                for (int i = 0; i < current.GetNeighboorsCount(); i++)
                {
                    var neighboor = current.GetNeighboor(i);
                    if (neighboor.IsWalkable(walkableFlags))
                    {
                        int neighboorIndex = neighboor.ID.y * width + neighboor.ID.x;
                        if (costs[currentIndex] + 1 < costs[neighboorIndex])
                        {
                            costs[neighboorIndex] = costs[currentIndex] + 1;
                            previous[neighboorIndex] = currentIndex;
                            if (!open.Contains(neighboor))
                            {
                                open.Add(neighboor);
                            }
                        }
                    }
                }
            }
            return null;
        }

        private float EstimateCost(NavigationNode cell, NavigationNode destination, int[] costs)
        {
            return costs[cell.ID.y * width + cell.ID.x] + ComputeManhatanDistance(cell, destination, DistanceUnit.Cells);
        }

        /// <summary>
        /// The shortest path from start (included) to the nearest cell that destinationPredicate
        /// accepts, through walkable cells that canCrossPredicate (if any) lets in, at most
        /// maxLength steps long (-1: no limit); null when no such cell is reached.
        /// </summary>
        public List<NavigationNode> FindPathWithPredicate(NavigationNode start, IPredicate<NavigationNode> destinationPredicate, CellFlags walkableFlags,
            AStar.ICanCrossPredicate canCrossPredicate = null, int maxLength = -1, List<NavigationNode> excludedDestinations = null,
            List<NavigationNode> path = null, bool doNotGoOutOfBounds = false)
        {
            var previous = new Dictionary<NavigationNode, NavigationNode> { { start, NavigationNode.invalid } };
            var reached = new List<NavigationNode> { start };
            var steps = new List<int> { 0 };
            for (int i = 0; i < reached.Count; i++)
            {
                var current = reached[i];
                if (destinationPredicate.Invoke(current) && (excludedDestinations == null || !excludedDestinations.Contains(current)))
                {
                    path ??= new List<NavigationNode>();
                    path.Clear();
                    for (var cell = current; cell.IsValid(); cell = previous[cell])
                    {
                        path.Insert(0, cell);
                    }
                    return path;
                }
                for (int j = 0; j < current.GetNeighboorsCount() && (maxLength < 0 || steps[i] < maxLength); j++)
                {
                    var neighboor = current.GetNeighboor(j);
                    if (neighboor.IsWalkable(walkableFlags) && !previous.ContainsKey(neighboor)
                        && (canCrossPredicate == null || canCrossPredicate.Invoke(current.ID, neighboor.ID)))
                    {
                        previous.Add(neighboor, current);
                        reached.Add(neighboor);
                        steps.Add(steps[i] + 1);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The cells reached from start through walkable cells that canCrossPredicate lets in,
        /// start included. The grid has no cell past its edge, so the fill never leaves it.
        /// </summary>
        public List<NavigationNode> FloodFill(NavigationNode start, AStar.ICanCrossPredicate canCrossPredicate, CellFlags walkableFlags, bool doNotGoOutOfBounds = false)
        {
            var reached = new List<NavigationNode> { start };
            for (int i = 0; i < reached.Count; i++)
            {
                var current = reached[i];
                for (int j = 0; j < current.GetNeighboorsCount(); j++)
                {
                    var neighboor = current.GetNeighboor(j);
                    if (neighboor.IsWalkable(walkableFlags) && !reached.Contains(neighboor) && canCrossPredicate.Invoke(current.ID, neighboor.ID))
                    {
                        reached.Add(neighboor);
                    }
                }
            }
            return reached;
        }

        /// <summary>
        /// Steps from origin in a GridNode.Direction, at most maxDistance cells, asking
        /// canCrossPredicate before each step (also for a step past the grid's edge).
        /// </summary>
        public void ForwardRaycast(NavigationNode origin, int direction, int maxDistance, AStar.ICanCrossPredicate canCrossPredicate)
        {
            var current = origin.ID;
            for (int i = 0; i < maxDistance && direction >= 0; i++)
            {
                var next = current.GetNeighboor(direction);
                if (!canCrossPredicate.Invoke(current, next))
                {
                    return;
                }
                current = next;
            }
        }

        /// <summary>
        /// Walks the cells under the segment from originPosition to destinationPosition, asking
        /// canCrossPredicate for each new cell. True when the destination is reached.
        /// </summary>
        public bool Raycast(Vector3 originPosition, NavigationNode origin, Vector3 destinationPosition, NavigationNode destination, AStar.ICanCrossPredicate canCrossPredicate)
        {
            int steps = 2 * (int)ComputeManhatanDistance(origin, destination, DistanceUnit.Cells);
            var current = origin.ID;
            for (int i = 1; i <= steps; i++)
            {
                var next = FindNodeIDFromPosition(originPosition + (destinationPosition - originPosition) * i / steps);
                if (next.x != current.x || next.y != current.y)
                {
                    if (!canCrossPredicate.Invoke(current, next))
                    {
                        return false;
                    }
                    current = next;
                }
            }
            return true;
        }
    }
}
