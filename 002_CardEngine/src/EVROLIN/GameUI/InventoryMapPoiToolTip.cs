using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// The tooltip shown at a map icon's tooltip anchor; its view holds the text.
	/// </summary>
	public class InventoryMapPoiToolTip : MonoBehaviour
	{
	}
}
