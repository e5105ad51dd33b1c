namespace GameplayAttributes
{
    /// <summary>
    /// The arrow a bow has loaded, null when none.
    /// </summary>
    public class ArrowAttribute : AttributeDescriptor<ArrowDescriptor>
    {
    }
}
