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

        private bool started;

        public NavigationNode CurrentCell { get; private set; }

        public NavigationGridComponentBase NavigationGridComponent => navigationGridComponent;

        /// <summary>
        /// A dead character stays anchored on its cell, but neither marks nor blocks it.
        /// </summary>
        internal CellFlags CellFlags => IsDeadCharacter() ? CellFlags.None : cellFlags;

        internal bool BlockCell => blockCell && !IsDeadCharacter();

        private bool IsDeadCharacter() => TryGetComponent<Character>(out var character) && character.LifeComponent.IsDead();

        public float GetHeight() => height;

        /// <summary>
        /// An anchor not placed yet by code takes the cell under it on its grid.
        /// </summary>
        protected virtual void Start()
        {
            started = true;
            if (!CurrentCell.IsValid() && navigationGridComponent != null)
            {
                SetCurrentCell(navigationGridComponent.FindNodeFromPosition(transform.position));
            }
        }

        /// <summary>
        /// A pooled object leaves its cell while it waits in its pool, and takes the cell under it
        /// again when it is placed anew.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (started && navigationGridComponent != null)
            {
                SetCurrentCell(navigationGridComponent.FindNodeFromPosition(transform.position));
            }
        }

        protected virtual void OnDisable()
        {
            SetCurrentCell(NavigationNode.invalid);
        }

        protected virtual void OnDestroy()
        {
            SetCurrentCell(NavigationNode.invalid);
        }

        /// <summary>
        /// Takes the height, cell flags and cell blocking of another anchor.
        /// </summary>
        public void CopyFrom(NavigationAnchorComponentBase anchor)
        {
            height = anchor.height;
            cellFlags = anchor.cellFlags;
            blockCell = anchor.blockCell;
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
