/*
 * Descriptor for an attribute whose value is a float.
 */
namespace GameplayAttributes
{
    public class FloatAttribute : ValueAttribute<float>
    {
    }
}
