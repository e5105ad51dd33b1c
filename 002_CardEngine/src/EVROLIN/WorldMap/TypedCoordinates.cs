using System;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// Coordinates on one of the world map's grids, typed by the grid (tiles, sectors) so that
    /// coordinates of different grids do not mix. Negative coordinates are invalid.
    /// </summary>
    [Serializable]
    public struct TypedCoordinates<T> : IEquatable<TypedCoordinates<T>>
    {
        public static readonly TypedCoordinates<T> invalid = new TypedCoordinates<T>(-1, -1);

        public int x;
        public int y;

        public TypedCoordinates(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool IsValid() => x >= 0 && y >= 0;

        public bool Equals(TypedCoordinates<T> other) => x == other.x && y == other.y;

        public override bool Equals(object obj) => obj is TypedCoordinates<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(x, y);

        public static bool operator ==(TypedCoordinates<T> a, TypedCoordinates<T> b) => a.Equals(b);

        public static bool operator !=(TypedCoordinates<T> a, TypedCoordinates<T> b) => !a.Equals(b);

        public override string ToString() => $"({x}, {y})";
    }
}
