/*
 * Identifies a camera mode by wrapping one Guid. Generate makes a new random id, equality and
 * hashing compare only that Guid, and Clear resets it to Guid.Empty, which IsEmpty reports.
 */
using System;

namespace EVROLIN.Camera
{
    [Serializable]
    public struct CameraModeId
    {
        /// <summary>
        /// A default-constructed id holds Guid.Empty, so it reads as empty.
        /// </summary>
        private Guid guid;

        public static CameraModeId Generate()
        {
            return new CameraModeId
            {
                guid = Guid.NewGuid(),
            };
        }

        public static bool operator == (CameraModeId id1, CameraModeId id2)
        {
            return id1.Equals(id2);
        }

        public static bool operator != (CameraModeId id1, CameraModeId id2)
        {
            return !(id1 == id2);
        }

        public readonly bool Equals(CameraModeId otherId)
        {
            return this.guid == otherId.guid;
        }

        public override readonly bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj is CameraModeId id)
                return this == id;

            return false;
        }

        public readonly bool IsEmpty => this.guid == Guid.Empty;

        /// <summary>
        /// Mutates in place, so calling it on a struct copy leaves the original unchanged.
        /// </summary>
        public void Clear()
        {
            this.guid = Guid.Empty;
        }

        public override int GetHashCode()
        {
            return this.guid.GetHashCode();
        }
    }
}
