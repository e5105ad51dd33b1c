using System.Collections.Generic;
using CardEngine;

namespace EVROLIN.Save
{
	/// <summary>
	/// What is kept from one run to the next: the cards the player has discovered, by name.
	/// </summary>
	[System.Serializable]
	public class GlobalSaveData
	{
		public List<string> discoveredCards = new List<string>();

		public void AddToDiscoveredCards(CardDescriptor cardDescriptor)
		{
			if (!discoveredCards.Contains(cardDescriptor.name))
			{
				discoveredCards.Add(cardDescriptor.name);
			}
		}
	}
}
