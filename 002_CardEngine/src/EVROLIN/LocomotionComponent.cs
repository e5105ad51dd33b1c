using System.Collections.Generic;
using EVROLIN.Navigation;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Walks the object's anchor along a path, cell by cell, at a fixed speed; the anchor enters
    /// each cell when it reaches its centre.
    /// </summary>
    public class LocomotionComponent : MonoBehaviour
    {
        /// <summary>
        /// Cells per second.
        /// </summary>
        [SerializeField] private float speed = 3.0f;

        public UnityEvent<GameObject> onFollowPathComplete = new UnityEvent<GameObject>();

        private NavigationAnchorComponentBase navigationAnchor;
        private readonly List<NavigationNode> trajectory = new List<NavigationNode>();
        private int nextNodeIndex;

        protected virtual void Awake()
        {
            navigationAnchor = GetComponent<NavigationAnchorComponentBase>();
        }

        public bool IsMoving() => nextNodeIndex < trajectory.Count;

        /// <summary>
        /// The path being followed (or last followed), from the starting cell.
        /// </summary>
        public List<NavigationNode> GetMovementTrajectory() => trajectory;

        /// <summary>
        /// Starts following path, or the path found to destination when path is null. Returns the
        /// number of cells of the path, the starting cell included; 0 when there is none.
        /// </summary>
        public int MoveTo(NavigationNode destination, CellFlags walkableFlags, List<NavigationNode> path = null)
        {
            path ??= navigationAnchor.NavigationGridComponent.FindPath(navigationAnchor.CurrentCell, destination, walkableFlags);
            trajectory.Clear();
            nextNodeIndex = 0;
            if (path != null)
            {
                trajectory.AddRange(path);
            }
            return trajectory.Count;
        }

        /// <summary>
        /// Puts the object on a cell at once; the invalid cell stands for the current one.
        /// </summary>
        public void SnapToCell(NavigationNode cell)
        {
            if (!cell.IsValid())
            {
                cell = navigationAnchor.CurrentCell;
            }
            navigationAnchor.SetCurrentCell(cell);
            transform.position = cell.GetPosition();
        }

        protected virtual void Update()
        {
            if (IsMoving())
            {
                var node = trajectory[nextNodeIndex];
                var nodePosition = node.GetPosition();
                var toNode = nodePosition - transform.position;
                float step = speed * navigationAnchor.NavigationGridComponent.CellSize * Time.deltaTime;
                transform.position = toNode.magnitude <= step ? nodePosition : transform.position + toNode.normalized * step;
                if (transform.position == nodePosition)
                {
                    navigationAnchor.SetCurrentCell(node);
                    nextNodeIndex++;
                    if (!IsMoving())
                    {
                        onFollowPathComplete.Invoke(gameObject);
                    }
                }
            }
        }
    }
}
