using System;
using System.Collections.Generic;
using EVROLIN.Navigation;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// Holds objects spawned in the world out of play (in its inactive waiting area) until the
    /// world map around them has loaded, then stands each on the tile under it, gives it back
    /// to the world map and tells its callback; then it goes.
    /// </summary>
    public class LocusPreloader : MonoBehaviour
    {
        [SerializeField] private Transform waitingArea;

        private readonly List<(GameObject waiting, Action onLeave)> waitingObjects = new List<(GameObject, Action)>();

        public void AddToWaitingArea(GameObject waiting, Action onLeaveWaitingArea = null)
        {
            waiting.transform.SetParent(waitingArea, true);
            waitingObjects.Add((waiting, onLeaveWaitingArea));
        }

        private void Update()
        {
            var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
            if (worldMap.IsStreaming)
            {
                return;
            }

            var grid = worldMap.GetComponent<NavigationGridComponentBase>();
            foreach (var (waiting, onLeave) in waitingObjects)
            {
                if (waiting == null || waiting.transform.parent != waitingArea)
                {
                    continue;
                }

                waiting.transform.SetParent(worldMap.transform, true);
                if (waiting.TryGetComponent<LocomotionComponent>(out var locomotion))
                {
                    locomotion.SnapToCell(grid.FindNodeFromPosition(waiting.transform.position));
                }
                onLeave?.Invoke();
            }
            Destroy(gameObject);
        }
    }
}
