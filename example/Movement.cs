// The start's part for movement, fire, electricity and vegetation: props on the battle grid, and the heroes' cards
// that move, push, burn, electrocute and grow.
using EVROLIN;
using EVROLIN.Navigation;
using EVROLIN.WorldMap;
using CardEngine;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// Two crates side by side and a bush (flammable vegetation) on the grid's far row; the Knight gets Shove, Charge,
	/// Overgrowth and Scythe, the Mage Firebomb, Chain Lightning, Thunder Strike and Retreat. The grid's middle cells are
	/// water (Views/Battle).
	/// </summary>
	private static void SetUpMovementAndPropagation(NavigationGridComponentBase grid, DecksManager decksManager, Hero knight, Hero mage)
	{
		AddProp(grid, "Crate", "Crate A", 4, 3);
		AddProp(grid, "Crate", "Crate B", 5, 3);
		AddProp(grid, "Vegetation", "Bush", 3, 3);
		foreach (string card in new[] { "Shove", "Charge", "Overgrowth", "Scythe" })
		{
			decksManager.AddCardToDeck(knight.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
		}
		foreach (string card in new[] { "Firebomb", "ChainLightning", "ThunderStrike", "Retreat" })
		{
			decksManager.AddCardToDeck(mage.DeckID, Resources.Load<CardDescriptor>("Cards/" + card), CardInstanceType.PermanentCard);
		}
	}

	private static void AddProp(NavigationGridComponentBase grid, string view, string name, int x, int y)
	{
		var cell = grid.GetNavigationNode(new GridNodeID(x, y));
		grid.GetComponent<WorldMapComponent>().AddPrefabToWorldMap(Resources.Load<GameObject>("Views/" + view), cell.GetPosition(), cell.GetRotation(), true).name = name;
	}
}
