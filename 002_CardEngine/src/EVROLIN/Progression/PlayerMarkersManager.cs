/*
 * Keeps the places the player marked, each at most once, and is registered with GameManagers while
 * it exists. AddMarker and RemoveMarker raise onMarked or onUnMarked only when the list really
 * changes, so listeners never see a repeated mark or the unmarking of a place that was not marked.
 */
using System.Collections.Generic;
using EVROLIN.WorldMap;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN.Progression
{
    /// <summary>
    /// The places the player marked on the map; onMarked and onUnMarked tell the map icons and the
    /// screen markers.
    /// </summary>
    public class PlayerMarkersManager : MonoBehaviour
    {
        public UnityEvent<MarkerData> onMarked = new UnityEvent<MarkerData>();
        public UnityEvent<MarkerData> onUnMarked = new UnityEvent<MarkerData>();

        private readonly List<MarkerData> markers = new List<MarkerData>();

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public bool IsMarked(MarkerData markerData) => markers.Contains(markerData);

        public void AddMarker(MarkerData markerData)
        {
            if (!IsMarked(markerData))
            {
                markers.Add(markerData);
                onMarked.Invoke(markerData);
            }
        }

        public void RemoveMarker(MarkerData markerData)
        {
            if (markers.Remove(markerData))
            {
                onUnMarked.Invoke(markerData);
            }
        }

        /// <summary>
        /// The marked place nearest to the tile, or null when nothing is marked.
        /// </summary>
        public MarkerData ComputeProximityMarker(TypedCoordinates<TileCoordinates> coordinates)
        {
            MarkerData closest = null;
            // Starting at float.MaxValue lets the first marker always become the closest.
            float closestDistance = float.MaxValue;
            foreach (MarkerData markerData in markers)
            {
                // The tile turns into a Vector2 by TypedCoordinates' implicit conversion, so tile
                // (0,0) to (3,4) gives 5.
                float distance = Vector2.Distance(coordinates, markerData.coordinates);
                // Strictly less: on a tie, the marker added first is kept.
                if (distance < closestDistance)
                {
                    closest = markerData;
                    closestDistance = distance;
                }
            }
            return closest;
        }
    }
}
