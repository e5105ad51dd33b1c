/*
 * Names ways to measure distance between cells; ComputeManhatanDistance adds the x and y
 * differences.
 */
namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    public enum DistanceAlgorithm
    {
        ManhatanDistance,
        ChessBoardDistance,
    }
}
