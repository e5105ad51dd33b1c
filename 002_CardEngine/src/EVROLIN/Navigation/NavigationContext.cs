using System;
using UnityEngine;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// How a character walks the grid.
    /// </summary>
    [Serializable]
    public class NavigationContext
    {
        [SerializeField] private CellFlags walkableFlags;

        public CellFlags WalkableFlags => walkableFlags;
    }
}
