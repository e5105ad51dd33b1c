/*
 * Descriptor for an attribute whose value is a bool.
 */
namespace GameplayAttributes
{
    public class BoolAttribute : ValueAttribute<bool>
    {
    }
}
