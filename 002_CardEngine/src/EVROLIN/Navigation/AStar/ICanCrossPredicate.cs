namespace EVROLIN.Navigation.AStar
{
    //--------------------------------------------------------------------------------------------------
    /// <summary>
    /// Asked for each step of a search or raycast; returning false stops it there.
    /// </summary>
    public interface ICanCrossPredicate
    {
        bool Invoke(GridNodeID origin, GridNodeID destination);
    }
}
