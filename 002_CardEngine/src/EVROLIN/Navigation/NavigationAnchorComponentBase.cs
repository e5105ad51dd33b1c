using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Stands an object (a character, a plant...) on a cell of a grid. The cell knows its anchors
    /// and takes their flags.
    /// </summary>
    public class NavigationAnchorComponentBase : MonoBehaviour
    {
        [SerializeField] private NavigationGridComponentBase navigationGridComponent;
        [SerializeField] private float height = 2.0f;
        [SerializeField] private CellFlags cellFlags;
        [SerializeField] private bool blockCell = true;

        public NavigationNode CurrentCell { get; private set; }

        public NavigationGridComponentBase NavigationGridComponent => navigationGridComponent;

        internal CellFlags CellFlags => cellFlags;

        internal bool BlockCell => blockCell;

        public float GetHeight() => height;

        /// <summary>
        /// An anchor not placed yet by code takes the cell under it on its grid.
        /// </summary>
        protected virtual void Start()
        {
            if (!CurrentCell.IsValid() && navigationGridComponent != null)
            {
                SetCurrentCell(navigationGridComponent.FindNodeFromPosition(transform.position));
            }
        }

        protected virtual void OnDestroy()
        {
            SetCurrentCell(NavigationNode.invalid);
        }

        public void SetCurrentCell(NavigationNode cell)
        {
            CurrentCell.RemoveAnchor(this);
            CurrentCell = cell;
            if (cell.IsValid())
            {
                navigationGridComponent = cell.NavigationGridComponent;
                cell.AddAnchor(this);
            }
        }
    }
}
