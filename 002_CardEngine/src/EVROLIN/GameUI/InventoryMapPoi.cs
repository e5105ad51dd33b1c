/*
 * Shows one point of interest on a map, with an optional click callback and a marked outline shown
 * while its marker is marked. The outline's stroke width is divided by the map's scale, so the
 * outline doesn't thicken when the map is zoomed. Setup must run before Start: it does one-time
 * initialization, stores the marker, map and callback, and sets the initial marked state when
 * displayMarkedStatus is true. In that mode, OnMarked and OnUnMarked swap the icon's subscription,
 * so it listens to onUnMarked while marked and to onMarked while unmarked.
 */
using System;
using EVROLIN.Progression;
using MPUIKIT;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

namespace EVROLIN.GameUI
{
    public class InventoryMapPoi : MonoBehaviour
    {
        [SerializeField] private GameObject markedIcon;
        [SerializeField] private RectTransform tooltipAnchor;
        [SerializeField] private InventoryMapPoiToolTip toolTipPrefab;
        
        private MPImageBasic markedIconImage;
        
        private bool isSetup = false;
        private MarkerData markerData;
        private PlayerMarkersManager playersMarkersManager;
        /// <summary>
        /// Read from the icon once, at first initialization. Every later width is divided from this
        /// value, so repeated rescaling doesn't compound.
        /// </summary>
        private float originalStrokeWidth;
        private RectTransform map;

        public RectTransform TooltipAnchor { get { return tooltipAnchor; } }
        public MarkerData MarkerData { get { return markerData; } }
        public InventoryMapPoiToolTip ToolTipPrefab { get { return toolTipPrefab; } }

        public GameObject sourcePrefab;

        private bool initialized = false;

        /// <summary>
        /// Setup can be called more than once, and this guard keeps the body to a single run. The
        /// Button listener reads onClickAction at click time, so a later Setup with a new callback
        /// takes effect.
        /// </summary>
        private void InitializeOnce()
        {
	        if (!initialized)
	        {
		        markedIconImage = markedIcon.GetComponent<MPImageBasic>();
		        playersMarkersManager = GameManagers.TryGetManager<PlayerMarkersManager>();
		        
		        originalStrokeWidth = markedIconImage.StrokeWidth;
		        markedIcon.SetActive(false);
		        initialized = true;

		        if (TryGetComponent<Button>(out Button btn))
		        {
			        btn.onClick.AddListener(() => { onClickAction?.Invoke(this); });
		        }
	        }
        }

        /// <summary>
        /// Hiding the outline here means a re-enabled icon stays unmarked until the next Setup or
        /// marked event.
        /// </summary>
        private void OnDisable()
        {
	        markedIcon.SetActive(false);
        }

        /// <summary>
        /// Both listeners are removed because the icon may be subscribed to either event, depending
        /// on its last state.
        /// </summary>
        private void OnDestroy()
        {
	        if (playersMarkersManager != null)
	        {
		        playersMarkersManager.onMarked.RemoveListener(OnMarked);
		        playersMarkersManager.onUnMarked.RemoveListener(OnUnMarked);
	        }
        }

        private Action<InventoryMapPoi> onClickAction = null;
        public void Setup(MarkerData markerData, bool displayMarkedStatus = true, Action<InventoryMapPoi> onClick = null ,RectTransform map = null)
        {
	        InitializeOnce();
	        
	        this.markerData = markerData;
            this.map = map;

            // Images take raycasts only when a callback is given. A null onClick keeps any earlier
            // onClickAction, but the icon can no longer be clicked.
            bool raycast = false;
            if (onClick != null)
            {
	            onClickAction = onClick;
	            raycast = true;
            }
            
            // The initial state is applied through the event handlers, so the matching event
            // subscription is set up as well.
            if (displayMarkedStatus)
            {
                if (playersMarkersManager.IsMarked(this.markerData))
                {
                    OnMarked(this.markerData);
                }
                else
                {
                    OnUnMarked(this.markerData);
                }
            }

            foreach (var image in GetComponentsInChildren<Image>(true))
            {
                image.raycastTarget = raycast;
            }
            
            isSetup = true;
        }

        /// <summary>
        /// The stroke width is read from markedIconImage, which Setup's one-time initialization
        /// assigns, hence the error log if Setup hasn't run. With no map the scale is 1; for
        /// example, stroke 4 on a map scaled to 2 becomes 2.
        /// </summary>
        public void Start()
        {
            if (!isSetup)
            {
                Debug.LogError("Please call setup first!");
            }

            float scale =  map != null ? map.transform.localScale.x : 1f;
            markedIconImage.StrokeWidth = originalStrokeWidth / scale;
        }

        /// <summary>
        /// The manager broadcasts to every subscribed icon, so the equality check ignores events
        /// for other markers.
        /// </summary>
        private void OnMarked(MarkerData _markerData)
        {
            if (_markerData == markerData)
            {
                SetMarked();
                playersMarkersManager.onMarked.RemoveListener(OnMarked);
                playersMarkersManager.onUnMarked.AddListener(OnUnMarked);
            }
        }

        private void OnUnMarked(MarkerData _markerData)
        {
            if (_markerData == markerData)
            {
                SetMarked(false);
                playersMarkersManager.onMarked.AddListener(OnMarked);
                playersMarkersManager.onUnMarked.RemoveListener(OnUnMarked);
            }
        }

        /// <summary>
        /// A positive overrideScale wins over the map's x scale; for example, stroke 3 with
        /// overrideScale 2 gives 1.5. Calling this directly changes only the visual and leaves
        /// event subscriptions untouched.
        /// </summary>
        public void SetMarked(bool marked = true, float overrideScale = -1f)
        {
			if (marked)
            {
                // scale compensates map's zoom level 
                float mapScale = 1.0f;

                if (overrideScale > 0.0f)
                {
                    mapScale = overrideScale;
                }
                else if (map != null)
                {
                    mapScale = map.transform.localScale.x;
                }
                
                markedIconImage.StrokeWidth = originalStrokeWidth / mapScale;
                markedIcon.gameObject.SetActive(true);
            }
            else
            {
                markedIcon.gameObject.SetActive(false);
            }
        }
    }
}
