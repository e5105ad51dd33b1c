using System;

namespace GameplayAttributes
{
    /// <summary>
    /// A serialized entry giving an attribute its base value.
    /// </summary>
    [Serializable]
    public class AttributeBaseValue
    {
        public AttributeDescriptor attribute;
        public GenericValue baseValue;
    }
}
