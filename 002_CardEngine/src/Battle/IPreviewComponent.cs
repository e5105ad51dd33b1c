namespace Battle
{
    /// <summary>
    /// The preview battle's copy of a component, made by an IPreviewComponentFactory.
    /// </summary>
    public interface IPreviewComponent
    {
    }
}
