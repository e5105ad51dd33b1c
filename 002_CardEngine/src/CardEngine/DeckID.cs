/*
 * Wraps a 128-bit unique id as a serializable deck identifier. Equality, hash code and text all
 * come from that id alone.
 */
using System;
using UnityEngine;

namespace CardEngine {
    [Serializable]
    public struct DeckID : ICustomUniqueId{
        /// <summary>
        /// SerializeField lets Unity save this private field.
        /// </summary>
        [SerializeField]
        private UniqueId128 id;

        public UniqueId128 Id {
            get => this.id;
            set => this.id = value;
        }

        public static DeckID Generate() => ICustomUniqueId.Generate<DeckID>();
        public static bool operator ==(DeckID lhs, DeckID rhs){
            return lhs.id == rhs.id;
        }
        public static bool operator !=(DeckID lhs, DeckID rhs){
            return !(lhs == rhs);
        }
        public override readonly bool Equals(object obj){
            // Only a boxed DeckID can match; null or a bare UniqueId128 returns false.
            if (obj is DeckID deckId) {
                return (this == deckId);
            }
            return false;
        }
        public override readonly int GetHashCode() {
            return id.GetHashCode();
        }

        public override readonly string ToString() {
            return id.ToString();
        }
    }
}
