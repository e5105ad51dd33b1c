/*
 * A serializable value type that wraps a 128-bit id for one card. Equality, hashing and text all
 * use the wrapped id, and Generate gets a new value from ICustomUniqueId.Generate.
 */
using UnityEngine;

namespace CardEngine
{
    [System.Serializable]
    public struct CardInstanceId : ICustomUniqueId
    {
        /// <summary>
        /// Lets Unity serialize the private field, so the id persists with the asset or scene.
        /// </summary>
        [SerializeField]
        UniqueId128 id;

        public UniqueId128 Id
        {
            get => id;
            set => id = value;
        }

        public override string ToString() => Id.ToString();

        public static CardInstanceId Generate() => ICustomUniqueId.Generate<CardInstanceId>();
        public static bool operator ==(CardInstanceId lhs, CardInstanceId rhs) => lhs.id == rhs.id;
        public static bool operator !=(CardInstanceId lhs, CardInstanceId rhs) => !(lhs == rhs);

        /// <inheritdoc/>
        public override readonly bool Equals(object obj)
        {
            // Only a boxed CardInstanceId matches, so a bare UniqueId128 with the same value
            // compares unequal.
            if (obj is CardInstanceId id)
                return this == id;
            return false;
        }

        /// <inheritdoc/>
        public override readonly int GetHashCode() => id.GetHashCode();
    }
}
