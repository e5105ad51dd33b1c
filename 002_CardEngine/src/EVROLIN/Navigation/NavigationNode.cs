using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// A cell of a grid, as the game passes it around. The default value is the invalid cell,
    /// which has no flags and no anchors.
    /// </summary>
    public readonly struct NavigationNode : IEquatable<NavigationNode>
    {
        public static readonly NavigationNode invalid = default;

        private readonly NavigationGridComponentBase grid;
        private readonly GridNodeID id;

        internal NavigationNode(NavigationGridComponentBase grid, GridNodeID id)
        {
            this.grid = grid;
            this.id = id;
        }

        internal NavigationGridComponentBase NavigationGridComponent => grid;

        internal GridNodeID ID => id;

        private GridNode Node => grid != null ? grid.GetGridNode(id) : GridNode.empty;

        public bool IsValid() => grid != null;

        public Vector3 GetPosition()
        {
            return grid.transform.position + grid.transform.rotation * new Vector3(id.x * grid.CellSize, Node.Height, id.y * grid.CellSize);
        }

        /// <summary>
        /// The ground flags of the cell and the flags of the anchors standing on it.
        /// </summary>
        private CellFlags GetFlags()
        {
            var flags = Node.Flags;
            foreach (var anchor in Node.anchors)
            {
                flags |= anchor.CellFlags;
            }
            return flags;
        }

        public bool HasFlag(CellFlags flag) => (GetFlags() & flag) == flag;

        public bool HasAnyFlags(CellFlags flags) => (GetFlags() & flags) != CellFlags.None;

        internal bool IsWalkable(CellFlags walkableFlags) => IsValid() && !HasAnyFlags(~walkableFlags);

        public bool IsBlockedByAnAnchor()
        {
            foreach (var anchor in Node.anchors)
            {
                if (anchor.BlockCell)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A cell of the battle grid is no waypoint: it stands for itself alone.
        /// </summary>
        public bool IsWaypoint() => false;

        public void GetUnderlyingCells(List<NavigationNode> cells)
        {
            cells.Add(this);
        }

        /// <summary>
        /// The cell itself: a battle cell is its own only underlying cell.
        /// </summary>
        public NavigationNode GetClosestUnderlyingCell(Vector3 position) => this;

        public Quaternion GetRotation() => grid.transform.rotation;

        public int GetNeighboorsCount() => GridNode.directionX.Length;

        /// <summary>
        /// The neighbour at a GridNode.Direction index; invalid past the grid's edge.
        /// </summary>
        public NavigationNode GetNeighboor(int index)
        {
            return grid.GetNavigationNode(id.GetNeighboor(index));
        }

        /// <summary>
        /// The world direction of a neighbour, one unit long.
        /// </summary>
        public Vector3 GetDirection(GridNode.Direction direction)
        {
            return grid.transform.rotation * new Vector3(GridNode.directionX[(int)direction], 0.0f, GridNode.directionY[(int)direction]);
        }

        /// <summary>
        /// Adds the valid cells at most distance cells away, this one included (distance 0 gives
        /// this cell alone).
        /// </summary>
        public void GetAdjancentCells(int distance, List<NavigationNode> cells, DistanceAlgorithm distanceAlgorithm)
        {
            for (int y = -distance; y <= distance; y++)
            {
                for (int x = -distance; x <= distance; x++)
                {
                    if (distanceAlgorithm == DistanceAlgorithm.ChessBoardDistance || Mathf.Abs(x) + Mathf.Abs(y) <= distance)
                    {
                        var cell = grid.GetNavigationNode(new GridNodeID(id.x + x, id.y + y));
                        if (cell.IsValid())
                        {
                            cells.Add(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the components of type T carried by the anchors standing on the cell.
        /// </summary>
        public void FindAnchorsWithComponent<T>(List<T> components, Func<T, bool> predicate = null)
        {
            foreach (var anchor in Node.anchors)
            {
                if (anchor.TryGetComponent<T>(out var component) && (predicate == null || predicate(component)))
                {
                    components.Add(component);
                }
            }
        }

        public IEnumerable<T> FindAnchorsWithComponent<T>(Func<T, bool> predicate = null)
        {
            var components = new List<T>();
            FindAnchorsWithComponent(components, predicate);
            return components;
        }

        public T FindFirstAnchorsWithComponent<T>()
        {
            foreach (var anchor in Node.anchors)
            {
                if (anchor.TryGetComponent<T>(out var component))
                {
                    return component;
                }
            }
            return default;
        }

        /// <summary>
        /// Adds the objects of the anchors standing on the cell that carry a component of that type.
        /// </summary>
        public void FindGameObjectWithComponent(List<GameObject> gameObjects, Type componentType)
        {
            foreach (var anchor in Node.anchors)
            {
                if (anchor.GetComponent(componentType) != null)
                {
                    gameObjects.Add(anchor.gameObject);
                }
            }
        }

        internal void AddAnchor(NavigationAnchorComponentBase anchor)
        {
            Node.anchors.Add(anchor);
        }

        internal void RemoveAnchor(NavigationAnchorComponentBase anchor)
        {
            Node.anchors.Remove(anchor);
        }

        public bool Equals(NavigationNode other)
        {
            return ReferenceEquals(grid, other.grid) && id.x == other.id.x && id.y == other.id.y;
        }

        public override bool Equals(object obj) => obj is NavigationNode other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(grid, id.x, id.y);

        public override string ToString() => IsValid() ? $"({id.x},{id.y})" : "(invalid)";

        public static bool operator ==(NavigationNode a, NavigationNode b) => a.Equals(b);

        public static bool operator !=(NavigationNode a, NavigationNode b) => !a.Equals(b);
    }
}
