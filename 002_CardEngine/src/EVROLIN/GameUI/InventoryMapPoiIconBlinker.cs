using UnityEngine;

namespace EVROLIN.GameUI
{
	/// <summary>
	/// A map icon whose image blinks (shown half of each period) while ShouldBlink holds.
	/// </summary>
	public abstract class InventoryMapPoiIconBlinker : MonoBehaviour
	{
		[SerializeField] private GameObject blinkingIcon;
		[SerializeField] private float blinkPeriod = 1f;

		protected abstract bool ShouldBlink();

		private void Update()
		{
			blinkingIcon.SetActive(!ShouldBlink() || Time.time % blinkPeriod < blinkPeriod * 0.5f);
		}
	}
}
