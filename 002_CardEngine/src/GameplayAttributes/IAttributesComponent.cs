/*
 * Contract for reading and changing an object's attributes. It covers base and current values,
 * read untyped as GenericValue or typed through a descriptor of T, and adding modifiers. It also
 * covers ending a battle and listening for base or current value changes.
 */
using System;

namespace GameplayAttributes
{
    public interface IAttributesComponent
    {
        bool HasAttribute(AttributeDescriptor attribute);

        GenericValue GetBaseValue(AttributeDescriptor attribute);

        GenericValue GetCurrentValue(AttributeDescriptor attribute);

        T GetBaseValue<T>(AttributeDescriptor<T> attribute);

        T GetCurrentValue<T>(AttributeDescriptor<T> attribute);

        void AddModifier(Modifier modifier, bool notify = true, string source = null);

        /// <summary>
        /// Counts one battle off the NumberOfBattles modifiers and removes those that have run out.
        /// </summary>
        void OnBattleEnd();

        void AddBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener);

        void RemoveBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener);

        /// <summary>
        /// Overloads without a descriptor take no attribute filter. The listener is still handed an
        /// AttributeDescriptor on each call.
        /// </summary>
        void AddBaseValueChangedListener(Action<AttributeDescriptor> listener);

        void RemoveBaseValueChangedListener(Action<AttributeDescriptor> listener);

        void AddCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener);

        void RemoveCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener);

        void AddCurrentValueChangedListener(Action<AttributeDescriptor> listener);

        void RemoveCurrentValueChangedListener(Action<AttributeDescriptor> listener);
    }
}
