/*
 * Exposes a GameObject's inspector-authored attribute list through IAttributesComponent by
 * forwarding every call to one AttributesCollection built from that list. The Collection property
 * builds it the first time any member is used. After that, reads, modifiers, battle-end handling,
 * save data and listener registration all act on that one shared instance. CopyFrom reaches into
 * the other component's collection, which builds that one as well if it was not yet used.
 */
using System;
using System.Collections.Generic;
using EVROLIN.Save;
using UnityEngine;

namespace GameplayAttributes
{
    /// <summary>
    /// The attributes of a GameObject: a character, a weapon, the battle manager or the
    /// exploration progression.
    /// </summary>
    public class AttributesComponent : MonoBehaviour, IAttributesComponent
    {
        /// <summary>
        /// Authored in the inspector and handed to the collection when the collection is first
        /// built. After that, the component reads everything through the collection.
        /// </summary>
        [SerializeField] private List<AttributeBaseValue> attributes = new List<AttributeBaseValue>();

        /// <summary>
        /// Built on first use, so other components may read or listen from their own Awake.
        /// </summary>
        [NonSerialized] private AttributesCollection collection;

        /// <summary>
        /// The ??= assigns only while the field is null, so the first caller builds the collection
        /// and every later call reuses it. NonSerialized keeps the built collection out of the
        /// component's saved data, so each loaded instance builds its own.
        /// </summary>
        private AttributesCollection Collection => collection ??= new AttributesCollection(attributes);

        public bool HasAttribute(AttributeDescriptor attribute) => Collection.HasAttribute(attribute);

        public GenericValue GetBaseValue(AttributeDescriptor attribute) => Collection.GetBaseValue(attribute);

        public GenericValue GetCurrentValue(AttributeDescriptor attribute) => Collection.GetCurrentValue(attribute);

        public T GetBaseValue<T>(AttributeDescriptor<T> attribute) => Collection.GetBaseValue(attribute);

        public T GetCurrentValue<T>(AttributeDescriptor<T> attribute) => Collection.GetCurrentValue(attribute);

        /// <summary>
        /// notify and source pass through unchanged. Callers that omit them get true and no source.
        /// </summary>
        public void AddModifier(Modifier modifier, bool notify = true, string source = null) => Collection.AddModifier(modifier, notify, source);

        public void OnBattleEnd() => Collection.OnBattleEnd();

        /// <summary>
        /// Both collections are built on demand here, so neither component needs to have been used
        /// before.
        /// </summary>
        public void CopyFrom(AttributesComponent other) => Collection.CopyFrom(other.Collection);

        public void WriteToSaveData(AttributesSaveData saveData, bool includeBattleModifiers) => Collection.WriteToSaveData(saveData, includeBattleModifiers);

        /// <summary>
        /// Goes through Collection like every other member, so it works even if nothing has read
        /// the component yet.
        /// </summary>
        public void InitializeFromSaveData(AttributesSaveData saveData) => Collection.InitializeFromSaveData(saveData);

        public void AddBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener) => Collection.AddBaseValueChangedListener(attribute, listener);

        public void RemoveBaseValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener) => Collection.RemoveBaseValueChangedListener(attribute, listener);

        public void AddBaseValueChangedListener(Action<AttributeDescriptor> listener) => Collection.AddBaseValueChangedListener(listener);

        public void RemoveBaseValueChangedListener(Action<AttributeDescriptor> listener) => Collection.RemoveBaseValueChangedListener(listener);

        public void AddCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener) => Collection.AddCurrentValueChangedListener(attribute, listener);

        public void RemoveCurrentValueChangedListener(AttributeDescriptor attribute, Action<AttributeDescriptor> listener) => Collection.RemoveCurrentValueChangedListener(attribute, listener);

        public void AddCurrentValueChangedListener(Action<AttributeDescriptor> listener) => Collection.AddCurrentValueChangedListener(listener);

        public void RemoveCurrentValueChangedListener(Action<AttributeDescriptor> listener) => Collection.RemoveCurrentValueChangedListener(listener);
    }
}
