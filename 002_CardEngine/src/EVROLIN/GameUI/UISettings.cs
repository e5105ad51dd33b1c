using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// The art the screens share, e.g. the map icons of places without a landmark of their own.
	/// </summary>
	public class UISettings : ScriptableObject
	{
		public InventoryMapPoi customMarkerPrefab;
		public InventoryMapPoi partialIntelPrefab;
	}
}
