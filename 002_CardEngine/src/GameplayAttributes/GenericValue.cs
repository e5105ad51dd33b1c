/*
 * Holds any attribute value in one serializable struct with two slots: Unity objects go in a
 * reference, everything else is converted to a float. FromValue picks the slot from the runtime
 * type of the value. GetValue picks the slot from the requested type and converts the float back
 * to an enum or another primitive. Ordering uses the float only, while equality checks both slots.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace GameplayAttributes
{
    /// <summary>
    /// An attribute value of any kind: numbers, bools and enums are kept as a float, assets as an
    /// object reference. The descriptor of the attribute tells which one to read.
    /// </summary>
    [Serializable]
    public struct GenericValue
    {
        [SerializeField] private float value;
        [SerializeField] private Object objectValue;

        public static GenericValue FromValue<T>(T value)
        {
            GenericValue genericValue = new GenericValue();
            if (value is Object objectValue)
            {
                genericValue.objectValue = objectValue;
            }
            else
            {
                // Convert.ToSingle turns true into 1, false into 0, and an enum into its
                // underlying number.
                genericValue.value = Convert.ToSingle(value);
            }
            return genericValue;
        }

        public T GetValue<T>()
        {
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                return (T)(object)objectValue;
            }
            if (typeof(T).IsEnum)
            {
                // The float is truncated to int first, so 2.7 read as an enum gives the member
                // numbered 2.
                return (T)Enum.ToObject(typeof(T), (int)value);
            }
            // Convert rounds half to even here, so 2.5 read as int gives 2 and 3.5 gives 4, unlike
            // the truncating enum path above.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public float GetValueAsFloat()
        {
            return value;
        }

        public static bool operator ==(GenericValue a, GenericValue b)
        {
            return a.value == b.value && a.objectValue == b.objectValue;
        }

        public static bool operator !=(GenericValue a, GenericValue b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Orders by the float alone; object references take no part in &lt; or &gt;.
        /// </summary>
        public static bool operator >(GenericValue a, GenericValue b)
        {
            return a.value > b.value;
        }

        public static bool operator <(GenericValue a, GenericValue b)
        {
            return a.value < b.value;
        }

        public override bool Equals(object other)
        {
            return other is GenericValue genericValue && this == genericValue;
        }

        public override int GetHashCode()
        {
            // Hashes only the float. This stays consistent with ==, because values that compare
            // equal always have equal floats.
            return value.GetHashCode();
        }
    }
}
