/*
 * Descriptor for an attribute whose value is a DamageType.
 */
using EVROLIN;

namespace GameplayAttributes
{
    public class DamageTypeAttribute : AttributeDescriptor<DamageType>
    {
    }
}
