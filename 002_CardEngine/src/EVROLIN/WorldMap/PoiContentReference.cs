using System;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A point of interest of the world map: the tile of a landmark and the part of the landmark
    /// it points at. Only the tile is saved; Deserialize finds the landmark again.
    /// </summary>
    [Serializable]
    public class PoiContentReference
    {
        [SerializeField] private TypedCoordinates<TileCoordinates> coordinates;

        [NonSerialized] private WorldMapComponent worldMap;
        [NonSerialized] private GameObject content;

        public PoiContentReference(WorldMapComponent worldMap, TypedCoordinates<TileCoordinates> coordinates, GameObject content)
        {
            this.worldMap = worldMap;
            this.coordinates = coordinates;
            this.content = content;
        }

        public TypedCoordinates<TileCoordinates> Coordinates => coordinates;

        public T GetFirstComponent<T>() => content.GetComponentInChildren<T>(true);

        /// <summary>
        /// Where a part of the landmark's prefab stands in the world: on the landmark's tile, at
        /// the part's place inside the prefab.
        /// </summary>
        public Vector3 ComputePoiGaoPosition(GameObject poiGao)
        {
            return worldMap.ConvertToWorldSpacePosition(coordinates) + poiGao.transform.localPosition;
        }

        public Quaternion ComputePoiGaoRotation(GameObject poiGao)
        {
            return worldMap.transform.rotation * poiGao.transform.localRotation;
        }

        /// <summary>
        /// The reference to the landmark on the saved tile of this world map, or null when the
        /// tile holds none.
        /// </summary>
        public PoiContentReference Deserialize(WorldMapComponent worldMap)
        {
            foreach (var cell in worldMap.HeightMap.Landmarks())
            {
                if (cell.coordinates == coordinates)
                {
                    return worldMap.BuildPoiContentReference(cell, cell.landmark.prefab.transform);
                }
            }
            return null;
        }

        /// <summary>
        /// The landmark's part this reference points at.
        /// </summary>
        public GameObject PoiPrefab => content;

        /// <summary>
        /// The tile of the height map the landmark stands on, or null when the height map has none there.
        /// </summary>
        public HeightMapCell PoiCell
        {
            get
            {
                foreach (var cell in worldMap.HeightMap.Landmarks())
                {
                    if (cell.coordinates == coordinates)
                        return cell;
                }
                return null;
            }
        }

        /// <summary>
        /// Two references are equal when they point at the same part on the same tile, so one rebuilt
        /// from the landmark matches the one a marker holds.
        /// </summary>
        public static bool operator ==(PoiContentReference a, PoiContentReference b)
        {
            return ReferenceEquals(a, b) || (!(a is null) && !(b is null) && a.coordinates == b.coordinates && a.content == b.content);
        }

        public static bool operator !=(PoiContentReference a, PoiContentReference b) => !(a == b);

        public override bool Equals(object obj) => obj is PoiContentReference other && this == other;

        public override int GetHashCode() => coordinates.GetHashCode();
    }
}
