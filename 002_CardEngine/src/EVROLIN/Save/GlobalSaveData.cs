using System.Collections.Generic;
using CardEngine;

namespace EVROLIN.Save
{
	/// <summary>
	/// What is kept from one run to the next: the cards the player has discovered, by name, the
	/// starting weapons unlocked (by prefab id) and the ones the last run started with.
	/// </summary>
	[System.Serializable]
	public class GlobalSaveData
	{
		public List<string> discoveredCards = new List<string>();
		public List<string> unlockedStartingWeapons = new List<string>();
		public HeroWeapon.SaveData startingLeftHandWeaponSaveData;
		public HeroWeapon.SaveData startingRightHandWeaponSaveData;

		public void AddToDiscoveredCards(CardDescriptor cardDescriptor)
		{
			if (!discoveredCards.Contains(cardDescriptor.name))
			{
				discoveredCards.Add(cardDescriptor.name);
			}
		}

		/// <summary>
		/// Drops the unlocked weapons whose prefab the save manager no longer knows.
		/// </summary>
		public void ClearObsoleteId()
		{
			unlockedStartingWeapons.RemoveAll(prefabId => SaveManager.Instance.FindPrefab(prefabId) == null);
		}
	}
}
