/*
 * Gives an attribute whose value type is T its default wrapped as a GenericValue, and writes
 * values as text by reading them back as T.
 */
using System;
using UnityEngine;

namespace GameplayAttributes
{
    public abstract class AttributeDescriptor<T> : AttributeDescriptor
    {
        [SerializeField] private T defaultValue;

        public override GenericValue GetDefaultValue()
        {
            return GenericValue.FromValue(defaultValue);
        }

        public override string GetLocalizedValue(GenericValue value)
        {
            return Convert.ToString(value.GetValue<T>());
        }
    }
}
