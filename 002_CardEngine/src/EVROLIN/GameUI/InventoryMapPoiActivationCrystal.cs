/*
 * Makes this map icon blink when progression reports the crystal at its marker's coordinates as
 * activated.
 */
using EVROLIN.Progression;
using UnityEngine;

namespace EVROLIN.GameUI
{
    [RequireComponent(typeof(InventoryMapPoi))]
    public class InventoryMapPoiActivationCrystal : InventoryMapPoiIconBlinker
    {
        protected override bool ShouldBlink()
        {
            InventoryMapPoi poi = GetComponent<InventoryMapPoi>();
            return GameManagers.GetManager<ProgressionManager>().IsCrystalActivated(poi.MarkerData.coordinates);
        }
    }
}
