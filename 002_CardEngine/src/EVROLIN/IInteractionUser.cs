namespace EVROLIN
{
    /// <summary>
    /// A character taking part in an interaction, such as a hero resting at a campfire.
    /// </summary>
    public interface IInteractionUser
    {
        Character Character { get; }
    }
}
