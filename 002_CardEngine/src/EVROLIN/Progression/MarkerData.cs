/*
 * Stores a serializable map marker made of tile coordinates, an optional point-of-interest content
 * reference and a custom-marker flag. Deserialize re-resolves the reference against a
 * WorldMapComponent after loading, and equality uses only coordinates, so markers on one tile
 * compare equal.
 */
using EVROLIN.WorldMap;
using System;

namespace EVROLIN.Progression
{
    [Serializable]
    public class MarkerData
    {
        #region Fields
        public TypedCoordinates<TileCoordinates> coordinates;
        public PoiContentReference contentRef;
        /// <summary>
        /// Only the coordinates constructor sets this; the other constructors leave it false.
        /// </summary>
        public bool isCustomMarker;
        #endregion

        #region Intializers
        public MarkerData(PoiContentReference contentRef)
        {
            coordinates = contentRef.Coordinates;
            this.contentRef = contentRef;
        }
        public MarkerData(TypedCoordinates<TileCoordinates> coordinates, bool isCustomMarker = false)
        {
            this.coordinates = coordinates;
            contentRef = null;
            this.isCustomMarker = isCustomMarker;
        }
        public MarkerData(Intel intel)
        {
            coordinates = intel.intelCoordinates;
            contentRef = intel.contentRef;
        }
        /// <summary>
        /// Returns null when a stored reference no longer resolves, so callers can drop the marker;
        /// markers without a reference are returned unchanged.
        /// </summary>
        public MarkerData Deserialize(WorldMapComponent worldMap)
        {
            if (contentRef != null)
            {
                contentRef = contentRef.Deserialize(worldMap);
                if (contentRef == null) return null;
            }
            return this;
        }
        #endregion

        #region Overrides
        public override bool Equals(object obj)
        {
            var data = obj as MarkerData;
            return data != null &&
                   coordinates.Equals(data.coordinates);
        }
        public override int GetHashCode()
        {
            return coordinates.GetHashCode();
        }
        #endregion

        #region Operators
        public static bool operator ==(MarkerData left, MarkerData right)
        {
            // Uses "is null" rather than == so the check does not recurse into this operator.
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(MarkerData left, MarkerData right)
        {
            return !(left == right);
        }
        #endregion
    }
}
