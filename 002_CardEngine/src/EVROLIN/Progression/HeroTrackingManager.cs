using System.Collections.Generic;
using EVROLIN.WorldMap;
using UnityEngine;

namespace EVROLIN.Progression
{
    /// <summary>
    /// Tracking the heroes lost on the island from a campfire: each investigation spends the fire's
    /// hours and reveals an area around it on the map, once per place.
    /// </summary>
    public class HeroTrackingManager : MonoBehaviour
    {
        public class TrackingArea
        {
            public TypedCoordinates<TileCoordinates> center;
            public int radius;
        }

        [SerializeField] private int trackingCost = 2;
        [SerializeField] private int trackingRadius = 3;

        private readonly List<TrackingArea> trackingAreas = new List<TrackingArea>();

        public int TrackingCost => trackingCost;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public bool CanTrack(TypedCoordinates<TileCoordinates> coordinates)
        {
            return coordinates.IsValid() && !trackingAreas.Exists(area => area.center == coordinates);
        }

        public TrackingArea AddTrackingArea(TypedCoordinates<TileCoordinates> coordinates)
        {
            var area = new TrackingArea { center = coordinates, radius = trackingRadius };
            trackingAreas.Add(area);
            return area;
        }
    }
}
