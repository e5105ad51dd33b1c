/*
 * Sets a campfire map icon's sprite from the current run save, refreshing on Start and again on
 * each later enable. It reads marker data from the sibling InventoryMapPoi, so that icon's Setup
 * must run before this Start.
 */
using EVROLIN.Save;
using EVROLIN.GPE;
using UnityEngine;
using UnityEngine.UI;

namespace EVROLIN.GameUI
{
    /// <summary>
    /// Picks the campfire sprite from save state: unrecruited camping heroes, then used, then
    /// default.
    /// </summary>
    [RequireComponent(typeof(InventoryMapPoi))]
    public class InventoryMapPoiCampFire : MonoBehaviour
    {
        [SerializeField] private Image campFireIcon;
        [SerializeField] private Sprite defaultIcon;
        [SerializeField] private Sprite usedIcon;
        [SerializeField] private Sprite withHeroIcon;

        /// <summary>
        /// didStart skips the first enable so Start does the first refresh and later enables update
        /// the icon.
        /// </summary>
        private void OnEnable()
        {
            if (didStart)
            {
                RefreshIcon();
            }
        }

        private void Start()
        {
            RefreshIcon();
        }
        
        private void RefreshIcon()
        {
            InventoryMapPoi poi = GetComponent<InventoryMapPoi>();
            // The CampFire is read from the marker's POI prefab, so only its configured type comes
            // from here, while run progress comes from the save lists below.
            CampFire campFire = poi.MarkerData.contentRef.PoiPrefab.GetComponentInChildren<CampFire>();
            if (campFire)
            {
                // With no active save, a camping-heroes fire counts as unrecruited and gets the
                // hero sprite.
                if (campFire.CampFireType == CampFireType.CampingHeroes && (SaveDataSingleton<RunSaveData>.ActiveSave == null ||
                    SaveDataSingleton<RunSaveData>.ActiveSave.recruitedCampFires.Contains(poi.MarkerData.coordinates) == false))
                {
                    campFireIcon.sprite = withHeroIcon;
                }
                else if (SaveDataSingleton<RunSaveData>.ActiveSave != null && 
                    SaveDataSingleton<RunSaveData>.ActiveSave.usedCampFires.Contains(poi.MarkerData.coordinates))
                {
                    campFireIcon.sprite = usedIcon;
                }
                else
                {
                    campFireIcon.sprite = defaultIcon;
                }
            }
            else
            {
                // A missing CampFire leaves the current sprite unchanged.
                Debug.LogError("Campfire component not found!");
            }
            
        }
    }
}
