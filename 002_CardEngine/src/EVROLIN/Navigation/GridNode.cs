using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// One cell of a grid: its coordinates, ground height and ground flags, and the anchors
    /// standing on it.
    /// </summary>
    [Serializable]
    public class GridNode
    {
        /// <summary>
        /// The four neighbours, in the grid's local space; the order is the neighbour index.
        /// </summary>
        public enum Direction
        {
            Forward,
            Right,
            Back,
            Left,
        }

        internal static readonly int[] directionX = { 0, 1, 0, -1 };
        internal static readonly int[] directionY = { 1, 0, -1, 0 };

        internal static readonly GridNode empty = new GridNode();

        [SerializeField] private int x;
        [SerializeField] private int y;
        [SerializeField] private float height;
        [SerializeField] private CellFlags flags;

        internal readonly List<NavigationAnchorComponentBase> anchors = new List<NavigationAnchorComponentBase>();

        private GridNode()
        {
        }

        public GridNode(int x, int y, float height = 0.0f, CellFlags flags = CellFlags.None)
        {
            this.x = x;
            this.y = y;
            this.height = height;
            this.flags = flags;
        }

        internal GridNodeID ID => new GridNodeID(x, y);

        internal float Height => height;

        internal CellFlags Flags => flags;

        /// <summary>
        /// The direction (as an int, -1 when none) closest to a direction given in the grid's local
        /// space, if it lies within maxAngle degrees; height is ignored.
        /// </summary>
        public static int FindMatchingDirection(Vector3 direction, float maxAngle)
        {
            direction.y = 0.0f;
            int matchingDirection = -1;
            float matchingAngle = maxAngle;
            for (int i = 0; i < directionX.Length; i++)
            {
                float angle = Vector3.Angle(direction, new Vector3(directionX[i], 0.0f, directionY[i]));
                if (angle < matchingAngle)
                {
                    matchingDirection = i;
                    matchingAngle = angle;
                }
            }
            return matchingDirection;
        }
    }
}
