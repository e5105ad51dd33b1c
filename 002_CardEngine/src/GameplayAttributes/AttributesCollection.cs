/*
 * Computes one owner's attribute values on read, from base values set by data and an ordered list
 * of modifiers. Base-value modifiers run on the data value or the attribute's default, then
 * current-value modifiers run on that result. Adding or expiring a modifier goes through
 * ChangeModifiers, which compares values before and after to decide which listeners to call.
 * Saving writes the computed values by attribute name; loading turns the gaps between saved and
 * computed values into permanent modifiers.
 */
using System;
using System.Collections.Generic;
using EVROLIN.Save;
using GameplayAttributes.Modifiers;
using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// The attributes of one owner: base values from data, and the modifiers that change them.
    /// Used by AttributesComponent, and directly by owners that are not GameObjects, e.g. cards.
    /// </summary>
    public class AttributesCollection : IAttributesComponent
    {
        private readonly Dictionary<AttributeDescriptor, GenericValue> baseValues = new Dictionary<AttributeDescriptor, GenericValue>();
        /// <summary>
        /// ApplyModifiers walks this list front to back, so each modifier sees the result of the
        /// earlier ones.
        /// </summary>
        private readonly List<Modifier> modifiers = new List<Modifier>();
        /// <summary>
        /// Holds a combined delegate per attribute; an entry holds null after its last listener is
        /// removed.
        /// </summary>
        private readonly Dictionary<AttributeDescriptor, Action<AttributeDescriptor>> baseValueChangedListeners = new Dictionary<AttributeDescriptor, Action<AttributeDescriptor>>();
        private readonly Dictionary<AttributeDescriptor, Action<AttributeDescriptor>> currentValueChangedListeners = new Dictionary<AttributeDescriptor, Action<AttributeDescriptor>>();
        private Action<AttributeDescriptor> anyBaseValueChanged;
        private Action<AttributeDescriptor> anyCurrentValueChanged;

        public AttributesCollection(IEnumerable<AttributeBaseValue> attributes)
        {
            foreach (AttributeBaseValue entry in attributes)
            {
                // A later entry for the same attribute replaces an earlier one.
                baseValues[entry.attribute] = entry.baseValue;
            }
        }

        /// <summary>
        /// Returns false for an attribute touched only by modifiers, though its values can still be
        /// read.
        /// </summary>
        public bool HasAttribute(AttributeDescriptor attribute)
        {
            return baseValues.ContainsKey(attribute);
        }

        public GenericValue GetBaseValue(AttributeDescriptor attribute)
        {
            if (!baseValues.TryGetValue(attribute, out GenericValue value))
            {
                value = attribute.GetDefaultValue();
            }
            return ApplyModifiers(attribute, Modifier.Target.BaseValue, value);
        }

        public GenericValue GetCurrentValue(AttributeDescriptor attribute)
        {
            // The current chain starts from the modified base: if base-value modifiers turn 10
            // into 12 and a current-value modifier takes 3 off, the current value is 9.
            return ApplyModifiers(attribute, Modifier.Target.CurrentValue, GetBaseValue(attribute));
        }

        public T GetBaseValue<T>(AttributeDescriptor<T> attribute)
        {
            // The cast picks the non-generic overload; without it, the call would resolve to this
            // same method again.
            return GetBaseValue((AttributeDescriptor)attribute).GetValue<T>();
        }

        public T GetCurrentValue<T>(AttributeDescriptor<T> attribute)
        {
            return GetCurrentValue((AttributeDescriptor)attribute).GetValue<T>();
        }

        public void AddModifier(Modifier modifier, bool notify = true, string source = null)
        {
            modifier.source = source;
            ChangeModifiers(modifier, notify, () => modifiers.Add(modifier));
        }

        /// <summary>
        /// Takes the base values and the modifiers of another collection, without telling the
        /// listeners; a preview copy is reset this way.
        /// </summary>
        public void CopyFrom(AttributesCollection other)
        {
            baseValues.Clear();
            foreach (KeyValuePair<AttributeDescriptor, GenericValue> baseValue in other.baseValues)
            {
                baseValues[baseValue.Key] = baseValue.Value;
            }
            // The two lists share the same modifier objects, so a battle count lowered through one
            // collection shows in the other; listeners are not copied.
            modifiers.Clear();
            modifiers.AddRange(other.modifiers);
        }

        public void OnBattleEnd()
        {
            // Iterates over a copy because removal edits the list during the loop.
            foreach (Modifier modifier in modifiers.ToArray())
            {
                // Only modifiers that last a number of battles are counted down; one with 2
                // battles left drops to 1 here and is removed at the next battle's end.
                if (modifier.lifeSpan == LifeSpan.NumberOfBattles && --modifier.battlesLeft <= 0)
                {
                    ChangeModifiers(modifier, true, () => modifiers.Remove(modifier));
                }
            }
        }

        public void AddBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            AddListener(baseValueChangedListeners, attribute, listener);
        }

        public void RemoveBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            RemoveListener(baseValueChangedListeners, attribute, listener);
        }

        public void AddBaseValueChangedListener(Action<AttributeDescriptor> listener)
        {
            anyBaseValueChanged += listener;
        }

        public void RemoveBaseValueChangedListener(Action<AttributeDescriptor> listener)
        {
            anyBaseValueChanged -= listener;
        }

        public void AddCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            AddListener(currentValueChangedListeners, attribute, listener);
        }

        public void RemoveCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            RemoveListener(currentValueChangedListeners, attribute, listener);
        }

        public void AddCurrentValueChangedListener(Action<AttributeDescriptor> listener)
        {
            anyCurrentValueChanged += listener;
        }

        public void RemoveCurrentValueChangedListener(Action<AttributeDescriptor> listener)
        {
            anyCurrentValueChanged -= listener;
        }

        private static void AddListener(Dictionary<AttributeDescriptor, Action<AttributeDescriptor>> listenersByAttribute, AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            // When no entry exists the out value is null, and combining null with the listener
            // gives just the listener.
            listenersByAttribute.TryGetValue(attribute, out Action<AttributeDescriptor> listeners);
            listenersByAttribute[attribute] = listeners + listener;
        }

        private static void RemoveListener(Dictionary<AttributeDescriptor, Action<AttributeDescriptor>> listenersByAttribute, AttributeDescriptor attribute, Action<AttributeDescriptor> listener)
        {
            if (listenersByAttribute.TryGetValue(attribute, out Action<AttributeDescriptor> listeners))
            {
                // Removing a listener that was never added leaves the delegate as it was; removing
                // the last one stores null.
                listenersByAttribute[attribute] = listeners - listener;
            }
        }

        /// <summary>
        /// Modifiers apply in the order they were added.
        /// </summary>
        private GenericValue ApplyModifiers(AttributeDescriptor attribute, Modifier.Target target, GenericValue value, Func<Modifier, bool> counts = null)
        {
            foreach (Modifier modifier in modifiers)
            {
                if (modifier.attribute == attribute && modifier.target == target && (counts == null || counts(modifier)))
                {
                    value = modifier.Apply(value);
                }
            }
            return value;
        }

        /// <summary>
        /// Listeners are told only about values that the change actually moved.
        /// </summary>
        private void ChangeModifiers(Modifier modifier, bool notify, Action change)
        {
            AttributeDescriptor attribute = modifier.attribute;
            GenericValue baseValue = GetBaseValue(attribute);
            GenericValue currentValue = GetCurrentValue(attribute);
            // The change happens even when notify is false; only the listeners are skipped.
            change();
            if (!notify)
            {
                return;
            }
            // Only the modifier's own attribute is checked; a base-value modifier also moves the
            // current value, so both sets of listeners can fire.
            if (GetBaseValue(attribute) != baseValue)
            {
                baseValueChangedListeners.GetValueOrDefault(attribute)?.Invoke(attribute);
                anyBaseValueChanged?.Invoke(attribute);
            }
            if (GetCurrentValue(attribute) != currentValue)
            {
                currentValueChangedListeners.GetValueOrDefault(attribute)?.Invoke(attribute);
                anyCurrentValueChanged?.Invoke(attribute);
            }
        }
    
        /// <summary>
        /// Saves the base and current value of each attribute held or modified; modifiers that
        /// last a number of battles count only when includeBattleModifiers is set.
        /// </summary>
        public void WriteToSaveData(AttributesSaveData saveData, bool includeBattleModifiers)
        {
            // Permanent modifiers always count; every other lifespan counts only when
            // includeBattleModifiers is set.
            Func<Modifier, bool> counts = modifier => includeBattleModifiers || modifier.lifeSpan == LifeSpan.Permanent;
            List<AttributeDescriptor> attributes = new List<AttributeDescriptor>(baseValues.Keys);
            foreach (Modifier modifier in modifiers)
            {
                if (!attributes.Contains(modifier.attribute))
                {
                    attributes.Add(modifier.attribute);
                }
            }
            // Cleared first so that repeated saves into the same object do not pile up entries.
            saveData.attributes.Clear();
            foreach (AttributeDescriptor attribute in attributes)
            {
                // Uses the same fallback and chain as GetBaseValue and GetCurrentValue, but
                // filtered: a base of 10 with a permanent modifier making it 12 and a battle
                // modifier then adding 5 saves 12 without the flag and 17 with it.
                GenericValue baseValue = ApplyModifiers(attribute, Modifier.Target.BaseValue, baseValues.TryGetValue(attribute, out GenericValue value) ? value : attribute.GetDefaultValue(), counts);
                GenericValue currentValue = ApplyModifiers(attribute, Modifier.Target.CurrentValue, baseValue, counts);
                // The asset name is what InitializeFromSaveData loads back from Resources, and
                // values pass through float whatever their type.
                saveData.attributes.Add(new AttributesSaveData.Entry { attribute = attribute.name, baseValue = baseValue.GetValueAsFloat(), currentValue = currentValue.GetValueAsFloat() });
            }
        }

        /// <summary>
        /// Brings the saved values back with permanent modifiers on top of the data's base values.
        /// </summary>
        public void InitializeFromSaveData(AttributesSaveData saveData)
        {
            foreach (AttributesSaveData.Entry entry in saveData.attributes)
            {
                AttributeDescriptor attribute = Resources.Load<AttributeDescriptor>("Attributes/" + entry.attribute);
                // The base is fixed first because the current value builds on it: a data base of
                // 10, saved base 12 and saved current 9 give a base modifier of +2, then, with no
                // current-value modifiers yet, a current modifier of 9 - 12 = -3.
                AddDifference(attribute, Modifier.Target.BaseValue, entry.baseValue - GetBaseValue(attribute).GetValueAsFloat());
                AddDifference(attribute, Modifier.Target.CurrentValue, entry.currentValue - GetCurrentValue(attribute).GetValueAsFloat());
            }
        }

        private void AddDifference(AttributeDescriptor attribute, Modifier.Target target, float difference)
        {
            // An exact zero gap adds nothing, so values that already match leave the modifier list
            // unchanged.
            if (difference != 0)
            {
                // Each gap becomes a permanent add modifier with no source, added with
                // notification, so listeners hear of the restored values.
                AddModifier(new ValueModifier(attribute, difference, ValueModifier.Operation.Add, target, LifeSpan.Permanent, 0));
            }
        }
    }
}
