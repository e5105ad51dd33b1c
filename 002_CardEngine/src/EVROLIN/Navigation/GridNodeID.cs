namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Coordinates of a cell in its grid; y runs along the grid's local z axis. It may lie outside
    /// the grid, e.g. one step past its edge during a raycast.
    /// </summary>
    public readonly struct GridNodeID
    {
        public readonly int x;
        public readonly int y;

        public GridNodeID(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public GridNodeID GetNeighboor(int direction)
        {
            return new GridNodeID(x + GridNode.directionX[direction], y + GridNode.directionY[direction]);
        }
    }
}
