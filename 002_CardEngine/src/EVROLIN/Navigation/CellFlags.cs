using System;

namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// What a cell holds: its ground (from the grid data) and what stands on it (from its anchors).
    /// A walker enters a cell only when every flag of the cell is among its walkable flags.
    /// </summary>
    [Flags]
    public enum CellFlags
    {
        None = 0,
        Obstacle = 1 << 0,
        Hero = 1 << 1,
        Monster = 1 << 2,
        ReservedDestination = 1 << 3,
        Vegetation = 1 << 4,
        ShallowWater = 1 << 5,
        Hideout = 1 << 6,
    }
}
