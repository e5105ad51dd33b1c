using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// A part of a landmark shown on the map, with the icon that stands for it.
	/// </summary>
	public class InventoryMapPoiContainer : MonoBehaviour
	{
		public InventoryMapPoi poiPrefab;
	}
}
