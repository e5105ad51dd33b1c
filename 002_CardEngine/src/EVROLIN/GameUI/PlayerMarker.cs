/*
 * Keeps a UI marker pointing at a marked map tile. While the tile is on screen, the marker sits
 * over it; otherwise it is pinned to the edge of the parent rect along the camera-to-target
 * direction. Each frame, Update recomputes that direction, eases the displayed angle toward it,
 * and eases position only while the marker switches between over-target and edge placement. A
 * pooled map icon is built as a child on enable and destroyed on disable. Clicking the icon
 * requests or cancels a long-distance move to the marker, and the outline is cleared when such a
 * move stops.
 */
using EVROLIN.Camera;
using EVROLIN.Progression;
using EVROLIN.WorldMap;
using UnityEngine;

namespace EVROLIN.GameUI
{
    public class PlayerMarker : MonoBehaviour
    {
        /// <summary>
        /// Multiplied by deltaTime to give the LerpAngle factor; at 1 and 60 fps, each frame closes
        /// about 1/60 of the remaining angle.
        /// </summary>
        [SerializeField] private float angularLerpSpeed = 1;
        [SerializeField] private GameObject scaler;

        /// <summary>
        /// Position easing factor per second; at 10 and 60 fps, each frame closes about a sixth of
        /// the remaining gap.
        /// </summary>
        [SerializeField] private float positionLerpSpeed = 10;

        private CameraManager cameraManager;
        private IntelsManager intelsManager;
        private CharactersManager charactersManager;
        private WorldMapComponent worldMap;

        private InventoryMapPoi poiIcon;
        private PrefabPools prefabPools;

        private float currentMarkerAngle;
        private float targetMarkerAngle;
        /// <summary>
        /// When false, the icon is hidden while the target is on screen, leaving only the
        /// off-screen edge indicator.
        /// </summary>
        private bool showWhenTargetIsOnScreen = true;
        /// <summary>
        /// Makes the next Update snap angle and position instead of easing them.
        /// </summary>
        private bool firstUpdate = true;
        /// <summary>
        /// Passed to SetMarked as the stroke scale, so this icon's outline is half the base width
        /// whatever the map zoom.
        /// </summary>
        private float scaleOverride = 2;

        public MarkerData MarkerData { get { return markerData; } }
        public TypedCoordinates<TileCoordinates> MarkedCoordinates { get { return markerData.coordinates; } }

        private MarkerData markerData;

        private RectTransform rectTransform;
        private RectTransform parentTransform;

        /// <summary>
        /// True while the position is eased between placements; it is cleared once the squared
        /// distance drops under 0.1, about 0.32 units.
        /// </summary>
        private bool lerping = false;

        private void Awake()
        {
            rectTransform = transform as RectTransform;
            cameraManager = GameManagers.GetManager<CameraManager>();
            worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
            intelsManager = GameManagers.GetManager<IntelsManager>();
            prefabPools = GameManagers.GetManager<PrefabPools>();
            charactersManager = GameManagers.GetManager<CharactersManager>();
            // The listener is added in Awake and removed in OnDestroy, so it stays through enable
            // and disable cycles.
            charactersManager.onLongDistanceMoveStopped.AddListener(OnLongDistanceMoveStopped);
        }

        private void OnDestroy()
        {
            charactersManager.onLongDistanceMoveStopped.RemoveListener(OnLongDistanceMoveStopped);
        }

        private void OnLongDistanceMoveStopped()
        {
            if (poiIcon != null)
            {
                poiIcon.SetMarked(false);
            }
        }

        /// <summary>
        /// Only a different marker rebuilds the icon; if the marker is inactive, OnEnable builds it
        /// later. firstUpdate is reset on every call, so a caller that calls this each frame gets a
        /// marker that snaps instead of easing.
        /// </summary>
        public void Setup(MarkerData markedContent, bool showWhenTargetIsOnScreen = true)
        {
            this.showWhenTargetIsOnScreen = showWhenTargetIsOnScreen;
            // The marker is positioned inside this parent rect, and target screen points are
            // converted into its local space.
            parentTransform = transform.parent as RectTransform;

            firstUpdate = true;
            if (markedContent != markerData)
            {
                markerData = markedContent;
                if (isActiveAndEnabled)
                {
                    targetMarkerAngle = ComputeMarkerAngle();
                    InstantiateMarkerIcon(markerData);
                }
            }
        }

        /// <summary>
        /// On enable, the angle snaps to the current direction and the icon is rebuilt for the last
        /// marker set.
        /// </summary>
        private void OnEnable()
        {
            currentMarkerAngle = targetMarkerAngle = ComputeMarkerAngle();
            InstantiateMarkerIcon(markerData);
        }

        private void OnDisable()
        {
            if (poiIcon != null)
            {
                GaoHelpers.DestroyGao(poiIcon, true);
                poiIcon = null;
            }
        }

        /// <summary>
        /// Rebuilds the icon, then restores the outline if this is a custom marker that is the
        /// current long-distance destination.
        /// </summary>
        public void RefreshIcon()
        {
            InstantiateMarkerIcon(markerData);
            if (markerData.isCustomMarker && charactersManager.IsLongDistanceDestination(markerData))
            {
                poiIcon.SetMarked(true, scaleOverride);
            }
        }

        /// <summary>
        /// A click on the current destination cancels the move. Any other click requests the move
        /// and outlines the icon at once.
        /// </summary>
        private void OnMarkerClicked(InventoryMapPoi poi)
        {
            if (charactersManager.IsLongDistanceDestination(markerData))
            {
                charactersManager.CancelLongDistanceMove();
            }
            else
            {
                charactersManager.RequestLongDistanceMove(markerData);
                poi.SetMarked(true, scaleOverride);
            }
        }

        /// <summary>
        /// Any previous icon is destroyed first, so this marker holds at most one icon.
        /// </summary>
        private void InstantiateMarkerIcon(MarkerData markerData)
        {
            if (poiIcon != null)
            {
                GaoHelpers.DestroyGao(poiIcon, true);
                poiIcon = null;
            }

            Intel markerIntel = intelsManager.FindIntel(markerData.coordinates);

            // && binds tighter than ||, so this reads as "intel exists and is partial, or there is
            // no content reference". Both cases use a generic icon: the custom marker prefab or
            // the partial-intel prefab.
            if (markerIntel != null && markerIntel.isPartial || markerData.contentRef == null)
            {
                // The local function repeats the parenting and centring that the landmark branch
                // below does inline.
                void CreatePoiIcon(InventoryMapPoi poiPrefab)
                {
                    poiIcon = prefabPools.GetFromPool(poiPrefab, true);

                    if (scaler != null)
                    {
                        poiIcon.transform.SetParent(scaler.transform, false);
                    }
                    else
                    {
                        poiIcon.transform.SetParent(transform, false);
                    }

                    var poiIconRectTransform = poiIcon.transform as RectTransform;
                    // A centred pivot and zero anchored position put the icon at the marker's
                    // origin, under scaler if it is set.
                    poiIconRectTransform.pivot = new Vector2(0.5f, 0.5f);
                    poiIconRectTransform.anchoredPosition = Vector2.zero;
                    // With displayMarkedStatus false, the icon doesn't follow marker events
                    // itself; this class drives its outline through SetMarked.
                    poiIcon.Setup(markerData, false, OnMarkerClicked);
                    poiIcon.gameObject.SetActive(true);
                }

                CreatePoiIcon(markerData.isCustomMarker ? GlobalSettings.UISettings.customMarkerPrefab : GlobalSettings.UISettings.partialIntelPrefab);
            }
            else
            {
                // For known content, the icon comes from the landmark container whose rebuilt
                // content reference equals the marker's. If none matches, poiIcon stays null.
                if (markerData.contentRef.PoiPrefab.TryGetComponent<Landmark>(out var landmark))
                {
                    foreach (var landmarkIconData in landmark.InventoryMapPoiContainers)
                    {
                        PoiContentReference markerPoiContentReference = worldMap.BuildPoiContentReference(markerData.contentRef.PoiCell, landmarkIconData);

                        if (markerPoiContentReference == markerData.contentRef)
                        {
                            poiIcon = prefabPools.GetFromPool(landmarkIconData.poiPrefab, true);

                            if (scaler != null)
                            {
                                poiIcon.transform.SetParent(scaler.transform, false);
                            }
                            else
                            {
                                poiIcon.transform.SetParent(transform, false);
                            }

                            var poiIconRectTransform = poiIcon.transform as RectTransform;
                            poiIconRectTransform.pivot = new Vector2(0.5f, 0.5f);
                            poiIconRectTransform.anchoredPosition = Vector2.zero;
                            poiIcon.Setup(markerData, false, OnMarkerClicked);
                            poiIcon.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
                else
                {
                    Debug.LogError("Landmark " + markerData.contentRef.PoiPrefab.name + " does not have a Landmark component");
                }
            }
        }

        /// <summary>
        /// Returns, in degrees, the signed angle about the camera's forward axis from the
        /// view-plane projection of the camera-to-target direction to the camera's up. Update turns
        /// it into a screen direction with x = sin and y = cos, so 0 points straight up.
        /// </summary>
        private float ComputeMarkerAngle()
        {
            var cameraTransform = cameraManager.CameraController.Camera.transform;
            Vector3 worldPosition = worldMap.ConvertToWorldSpacePosition(markerData.coordinates);
            // Zeroing the height on both points keeps the direction horizontal, so the camera's
            // altitude doesn't skew it.
            worldPosition.y = 0.0f;

            var camPosition = cameraManager.CameraController.transform.position;
            camPosition.y = 0.0f;

            Vector3 normMarkerDir = (worldPosition - camPosition).normalized;

            Vector3 camUpProjected = Vector3.ProjectOnPlane(cameraTransform.up, cameraTransform.forward).normalized;

            return Vector3.SignedAngle(Vector3.ProjectOnPlane(normMarkerDir, cameraTransform.forward).normalized, camUpProjected, cameraTransform.forward);
        }

        private void Update()
        {
            targetMarkerAngle = ComputeMarkerAngle();

            // On the first frame after Setup or enable, the angle snaps. Afterwards LerpAngle
            // eases it the short way round, across the 180/-180 wrap.
            if (firstUpdate)
            {
                currentMarkerAngle = targetMarkerAngle;
            }
            else
            {
                currentMarkerAngle = Mathf.LerpAngle(currentMarkerAngle, targetMarkerAngle, Time.deltaTime * angularLerpSpeed);
            }

            var worldPosition = worldMap.ConvertToWorldSpacePosition(markerData.coordinates);

            var screenPos = cameraManager.CameraController.Camera.WorldToScreenPoint(worldPosition);
            var screenPosVector2 = (Vector2)screenPos;

            // With a null camera, the screen point is mapped into the parent rect as for a
            // screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentTransform, screenPosVector2, null, out var targetPosition);

            var isMarkedTargetOnScreen = parentTransform.rect.Contains(targetPosition);

            // A mismatch between where the target is and where the marker currently sits means the
            // marker is switching between over-target and edge placement, which starts easing.
            var isAlreadyShowingMarkedObjectOnScreen = parentTransform.rect.Contains(rectTransform.anchoredPosition);

            if (firstUpdate)
            {
                lerping = false;
            }
            else if (isMarkedTargetOnScreen != isAlreadyShowingMarkedObjectOnScreen)
            {
                lerping = true;
            }

            if (poiIcon)
            {
                // With showWhenTargetIsOnScreen false, the icon shows only while the target is off
                // screen.
                poiIcon.gameObject.SetActive(!isMarkedTargetOnScreen || showWhenTargetIsOnScreen);
            }

            Vector2 posOnCircle;
            if (isMarkedTargetOnScreen)
            {
                posOnCircle = targetPosition;
            }
            else
            {
                // We have to cut out from rectangle centered around (0,0)
                // Find where the radius cuts the rectangle, smallest scale.
                var angle = currentMarkerAngle * Mathf.Deg2Rad;
                Vector2 normScreenRay = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
                var halfWidth = (parentTransform.rect.width * 0.5f);
                var halfHeight = (parentTransform.rect.height * 0.5f);

                // Scales the unit ray until it first meets a side of the half-size rect; a zero
                // component uses float.MaxValue, so the other axis decides. For example, a
                // 1920x1080 rect at 45° gives scales of 1358 and 764, so the point is (540, 540)
                // on the top edge.
                var xScale = normScreenRay.x != 0 ? (halfWidth / Mathf.Abs(normScreenRay.x)) : float.MaxValue;
                var yScale = normScreenRay.y != 0 ? (halfHeight / Mathf.Abs(normScreenRay.y)) : float.MaxValue;

                var scale = Mathf.Min(xScale, yScale);
                posOnCircle = normScreenRay * scale;
            }

            if (lerping)
            {
                rectTransform.anchoredPosition =
                    Vector2.Lerp(rectTransform.anchoredPosition, posOnCircle, Time.deltaTime * positionLerpSpeed);

                if ((rectTransform.anchoredPosition - posOnCircle).sqrMagnitude < 0.1f)
                {
                    lerping = false;
                }
            }
            else
            {
                rectTransform.anchoredPosition = posOnCircle;
            }

            firstUpdate = false;
        }
    }
}
