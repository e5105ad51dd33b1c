/*
 * Descriptor for an attribute whose value is an int.
 */
namespace GameplayAttributes
{
    public class IntAttribute : ValueAttribute<int>
    {
    }
}
