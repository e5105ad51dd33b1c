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

        /// <summary>
        /// Degrees per second.
        /// </summary>
        [SerializeField] private float rotationSpeed = 360.0f;

        public UnityEvent<GameObject> onFollowPathComplete = new UnityEvent<GameObject>();

        private NavigationAnchorComponentBase navigationAnchor;
        private readonly List<NavigationNode> trajectory = new List<NavigationNode>();
        private int nextNodeIndex;
        private readonly HashSet<NavigationNode> pauseCells = new HashSet<NavigationNode>();

        /// <summary>
        /// Where a push starts and ends: in the world, and on the grid (the last free cell in the
        /// push direction).
        /// </summary>
        public struct PushContext
        {
            public Vector3 pushOrigin;
            public Vector3 pushDestination;
            public NavigationNode pushDestinationOnNavigationGrid;
            public List<NavigationNode> path;
        }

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
            if (trajectory.Count > 1)
            {
                Debug.Log($"{name} moves from {path[0]} to {path[path.Count - 1]}");
            }
            return trajectory.Count;
        }

        /// <summary>
        /// The object stops when it reaches the cell on its way, until the pause is cancelled.
        /// </summary>
        public void RequestPauseOnCell(NavigationNode cell)
        {
            Debug.Log($"{name} will pause on {cell}");
            pauseCells.Add(cell);
        }

        public void CancelPauseOnCell(NavigationNode cell)
        {
            Debug.Log($"{name} goes on from {cell}");
            pauseCells.Remove(cell);
        }

        /// <summary>
        /// The push of target by pusher: cellAmount cells along the grid direction closest to
        /// force, from the end of its path if it is moving and applyPushAtTheEndOfPath is set,
        /// stopping before a cell it cannot enter or that an anchor blocks.
        /// </summary>
        public static PushContext CreatePushContext(ICharacter pusher, ICharacter target, Vector3 force, int cellAmount, bool applyPushAtTheEndOfPath)
        {
            var cell = target.NavigationAnchor.CurrentCell;
            if (applyPushAtTheEndOfPath && target.TryGetComponent<LocomotionComponent>(out var locomotion) && locomotion.IsMoving())
            {
                cell = locomotion.trajectory[locomotion.trajectory.Count - 1];
            }
            var grid = target.NavigationAnchor.NavigationGridComponent;
            int direction = GridNode.FindMatchingDirection(grid.transform.InverseTransformDirection(force), 180.0f);
            var pushContext = new PushContext
            {
                pushOrigin = cell.GetPosition(),
                pushDestination = cell.GetPosition() + force.normalized * (cellAmount * grid.CellSize),
                path = new List<NavigationNode> { cell },
            };
            for (int i = 0; i < cellAmount && direction >= 0; i++)
            {
                var next = cell.GetNeighboor(direction);
                if (!next.IsWalkable(target.NavigationContext.WalkableFlags) || next.IsBlockedByAnAnchor())
                {
                    break;
                }
                cell = next;
                pushContext.path.Add(cell);
            }
            pushContext.pushDestinationOnNavigationGrid = cell;
            return pushContext;
        }

        /// <summary>
        /// Pushes the object's character (see CreatePushContext); a moving one is pushed once it
        /// reaches the end of its path.
        /// </summary>
        public void Push(ICharacter pusher, Vector3 force, int cellAmount)
        {
            var pushContext = CreatePushContext(pusher, GetComponent<ICharacter>(), force, cellAmount, true);
            Debug.Log($"{name} is pushed from {pushContext.path[0]} to {pushContext.pushDestinationOnNavigationGrid}");
            if (IsMoving())
            {
                pushContext.path.RemoveAt(0);
                trajectory.AddRange(pushContext.path);
            }
            else
            {
                trajectory.Clear();
                nextNodeIndex = 0;
                trajectory.AddRange(pushContext.path);
            }
        }

        /// <summary>
        /// Turns the object toward position, about the vertical axis, by one frame's rotation at
        /// the given speed (degrees per second; NaN: the default rotation speed). Returns the angle
        /// left to turn.
        /// </summary>
        public float RotateToward(Vector3 position, float degreesPerSecond)
        {
            var toTarget = position - transform.position;
            var forward = transform.forward;
            float targetYaw = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
            float delta = Mathf.DeltaAngle(Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, targetYaw);
            if (toTarget.x == 0.0f && toTarget.z == 0.0f)
            {
                return 0.0f;
            }
            float step = (float.IsNaN(degreesPerSecond) ? rotationSpeed : degreesPerSecond) * Time.deltaTime;
            float yaw = targetYaw - delta + Mathf.Clamp(delta, -step, step);
            transform.rotation = Quaternion.LookRotation(new Vector3(Mathf.Sin(yaw * Mathf.Deg2Rad), 0.0f, Mathf.Cos(yaw * Mathf.Deg2Rad)));
            return Mathf.Abs(delta) - Mathf.Min(Mathf.Abs(delta), step);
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
            if (IsMoving() && !pauseCells.Contains(navigationAnchor.CurrentCell))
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
                        pauseCells.Clear();
                        onFollowPathComplete.Invoke(gameObject);
                    }
                }
            }
        }
    }
}
