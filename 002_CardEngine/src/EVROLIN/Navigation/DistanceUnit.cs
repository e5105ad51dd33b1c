/*
 * The unit a grid distance is given in; Cells is its only member.
 */
namespace EVROLIN.Navigation
{
    //--------------------------------------------------------------------------------------------------
    public enum DistanceUnit
    {
        Cells,
    }
}
