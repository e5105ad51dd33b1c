using UnityEngine;
using UnityEngine.Localization;

namespace GameplayAttributes
{
    /// <summary>
    /// An attribute that characters, weapons, cards and the battle can carry, e.g. life or armor.
    /// The value type is fixed by the derived class.
    /// </summary>
    public abstract class AttributeDescriptor : ScriptableObject
    {
        public LocalizedString attributeName;

        /// <summary>
        /// The value read from a component that has no entry for this attribute.
        /// </summary>
        public abstract GenericValue GetDefaultValue();

        public abstract string GetLocalizedValue(GenericValue value);
    }
}
