/*
 * Answers whether one grid cell sees another, registering itself with GameManagers while enabled
 * and unregistering when disabled. CheckLos hands the grid to its one reused predicate, then lets
 * the grid's Raycast walk the cells under the segment between the two cell positions.
 */
using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Line of sight on a grid: it is blocked by the Obstacle cells on the way.
    /// </summary>
    public class CollisionManager : MonoBehaviour
    {
        private readonly LosPredicate losPredicate = new LosPredicate();

        private void OnEnable()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDisable()
        {
            GameManagers.UnregisterManager(this);
        }

        public bool CheckLos(NavigationGridComponentBase navigationGridComponent, NavigationNode origin, NavigationNode destination)
        {
            // The predicate is shared across calls, so its grid is set before each raycast.
            losPredicate.navigationGridComponent = navigationGridComponent;
            return navigationGridComponent.Raycast(origin.GetPosition(), origin, destination.GetPosition(), destination, losPredicate);
        }

        private class LosPredicate : AStar.ICanCrossPredicate
        {
            public NavigationGridComponentBase navigationGridComponent;

            public bool Invoke(GridNodeID origin, GridNodeID destination)
            {
                // Only the entered cell is tested, so an Obstacle origin never blocks, while an
                // Obstacle destination does.
                return !navigationGridComponent.GetNavigationNode(destination).HasFlag(CellFlags.Obstacle);
            }
        }
    }
}
