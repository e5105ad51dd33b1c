/*
 * Keeps one PlayerMarker per marked location, driven by the marker manager's events. A separate
 * proximity marker points at whichever marker the manager reports as closest to the camera's tile.
 * While the camera moves, a marker is unmarked once its tile is within autoUnmarkDist, or when it
 * is a plain marker (no content, not custom) in a sector already charted. Removal is requested
 * from the manager; this class destroys PlayerMarkers only in its onUnMarked handler.
 */
using System.Collections.Generic;
using GameUI;
using EVROLIN.Camera;
using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using UnityEngine;
using UnityEngine.Localization;

namespace EVROLIN.GameUI
{
	public class PlayerMarkers : MonoBehaviour
	{
		[SerializeField, PrefabWithComponentPicker] private PlayerMarker playerMarkerPrefab;
		/// <summary>
		/// A distance in tile coordinates from the camera rig's tile; any active marker closer than
		/// this is removed automatically.
		/// </summary>
		[SerializeField] int autoUnmarkDist = 10;
		[SerializeField] private LocalizedString reachEmptyDestinationTitle;
		[SerializeField] private LocalizedString reachEmptyDestinationMessage;
		
		private readonly List<PlayerMarker> activeMarkers = new List<PlayerMarker>();

		private PlayerMarkersManager playersMarkersManager;
		private PlayerMarker proximityMarker;

		private WorldMapComponent worldMap;
		private PrefabPools prefabPools;
		private CameraManager cameraManager;

		private void Awake()
		{
			prefabPools = GameManagers.GetManager<PrefabPools>();
			playersMarkersManager = GameManagers.GetManager<PlayerMarkersManager>();
			cameraManager = GameManagers.GetManager<CameraManager>();
			worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();

			playersMarkersManager.onMarked.AddListener(OnMarked);
			playersMarkersManager.onUnMarked.AddListener(OnUnMarked);

			// The proximity marker is fetched once and never added to activeMarkers, so unmark
			// events never destroy it.
			proximityMarker = prefabPools.GetFromPool(playerMarkerPrefab, true);
			proximityMarker.transform.SetParent(transform, false);
		}

		private void OnMarked(MarkerData markerData)
		{
			// Duplicates are detected by coordinates, so a second marker on the same tile is
			// rejected even if its MarkerData differs.
			if (activeMarkers.Exists((marker) => marker.MarkedCoordinates == markerData.coordinates))
			{
				Debug.LogError("Trying to add a marker that is already active");
				return;
			}

			PlayerMarker newMarker = prefabPools.GetFromPool(playerMarkerPrefab, true);
			newMarker.transform.SetParent(transform, false);
			newMarker.Setup(markerData, true);

			activeMarkers.Add(newMarker);
			newMarker.gameObject.SetActive(true);
		}

		private void OnUnMarked(MarkerData markerData)
		{
			foreach (PlayerMarker marker in activeMarkers)
			{
				if (marker.MarkedCoordinates == markerData.coordinates)
				{
					// Returning right after Remove means the foreach doesn't continue over the
					// list it just changed; only the first match is removed.
					activeMarkers.Remove(marker);
					GaoHelpers.DestroyGao(marker);
					return;
				}
			}
		}

		private void Update()
		{
			var playerWorldPos = cameraManager.CameraController.transform.position;
			var playerTileCoords = worldMap.ConvertToTileCoordinates(playerWorldPos);

			// Auto-unmarking is checked only while the camera is moving.
			if (cameraManager.CameraController.IsMoving() && activeMarkers.Count > 0)
			{
				foreach (var marker in activeMarkers)
				{
					var dist = Vector2.Distance(playerTileCoords, marker.MarkedCoordinates);

					Sector sector = worldMap.GetSector(marker.MarkedCoordinates);

					// For example, with autoUnmarkDist 10, a marker 9.5 tiles away is removed. The
					// charted-sector branch applies only to plain markers, at any distance.
					if (dist < autoUnmarkDist || (marker.MarkerData.contentRef == null && marker.MarkerData.isCustomMarker == false && SaveDataSingleton<RunSaveData>.ActiveSave.IsSectorCharted(sector)))
					{
						// notify the player only if tile is reached
						// and marker is irrelevant (no empty sector was chartered, destination reached without being a custom marker or a content reference)
						if (marker.MarkerData.contentRef == null && !marker.MarkerData.isCustomMarker)
						{
							NotificationManager notificationManager =
								GameManagers.TryGetManager<NotificationManager>();
							if (notificationManager)
							{
								notificationManager.EnqueueNotification(NotificationType.Information, reachEmptyDestinationTitle, reachEmptyDestinationMessage);
							}
						}
						
						// unmark the marker
						playersMarkersManager.RemoveMarker(marker.MarkerData);
						// At most one marker is removed per frame. Breaking also stops iterating
						// activeMarkers, which RemoveMarker's unmark event may change.
						break;
					}
				}
			}

			// Calling Setup each frame with the closest marker rebuilds the icon only when the
			// marker changes. Passing false hides the proximity icon while its target is on
			// screen.
			MarkerData closestMarkerData = playersMarkersManager.ComputeProximityMarker(playerTileCoords);

			if (closestMarkerData == null)
			{
				proximityMarker.gameObject.SetActive(false);
			}
			else
			{
				proximityMarker.Setup(closestMarkerData, false);
				proximityMarker.gameObject.SetActive(true);
			}
		}
	}
}
