/*
 * Lets an object expose an attributes component without being one.
 */
namespace GameplayAttributes
{
    public interface IAttributesProvider
    {
        IAttributesComponent AttributesComponent { get; }
    }
}
