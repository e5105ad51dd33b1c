namespace GameplayAttributes
{
    /// <summary>
    /// An int attribute whose values stand for choices defined by data, e.g. a card's active
    /// discard effect.
    /// </summary>
    public class DataEnumAttribute : ValueAttribute<int>
    {
    }
}
