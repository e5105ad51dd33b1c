namespace EVROLIN
{
    /// <summary>
    /// How a character changes cells: walking the path, or appearing on the destination.
    /// </summary>
    public enum LocomotionStyle
    {
        Walk,
        Teleport,
    }
}
