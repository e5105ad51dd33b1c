namespace GameplayAttributes
{
    /// <summary>
    /// Passed to PreviewCardsManager.Sync when a preview battle is reset; no option is read yet.
    /// </summary>
    public class PreviewConfig
    {
    }
}
