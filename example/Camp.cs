// The camp and the map in the run, before the battle. The camp of the island (the landmark Views/Landmarks/Camp at tile
// (2, 7)) is placed in the world, its fire out; a wounded Mage camps there and the group found two firewood. The group
// stands by the fire and the player opens it: relights it, removes the Knight's first card (2 hours), looks in the
// backpack, recruits the camper (through the recruit popup) and rests (the hours left heal everyone by the fire).
// Opened again, the fire is out and the player dismisses the camper, who waits at the camp again. At the island's lit
// fire (Views/Landmarks/Fire at (4, 10)) the player investigates: the hero-tracking map opens. Then a place of the
// uncharted sector (1, 1) is marked: its screen marker is printed (and, first, one pinned to the edge for a place
// behind the camera, and the camp's, a landmark's, with the icon of its map part), its icon clicked, the Knight walks
// there and the marker goes away when he comes near. Last, a crystal is activated and the statue shows its state. Run
// again, the restored run shows the fire used and the crystal activated.
using System;
using System.Collections.Generic;
using System.Linq;
using CardEngine;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.GPE;
using EVROLIN.Navigation;
using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using GameUI;
using SL.Inventory;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
	private static readonly TypedCoordinates<TileCoordinates> CrystalTile = new TypedCoordinates<TileCoordinates>(10, 3);

	private static void VisitCampAndMap(WorldMapComponent worldMap)
	{
		CampFire campFire = PlaceCamp(worldMap, CampFireType.CampingHeroes);
		var grid = worldMap.GetComponent<NavigationGridComponentBase>();
		var camper = Object.Instantiate(Resources.Load<GameObject>("Views/Mage"), worldMap.transform).GetComponent<Hero>();
		camper.name = "Camper";
		camper.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(3, 7)));
		camper.SetHeroType(Hero.HeroType.CastAway);
		camper.GenerateDeckID();
		// The view's hero joined the group when it was enabled, as a main hero; as a castaway it waits outside it.
		GameManagers.GetManager<CharactersManager>().UnRegisterCharacter(camper);
		camper.LifeComponent.ApplyDamage(new DamageContext(6, null, null, DamageType.Weapon));
		GameManagers.GetManager<InventoryManager>().AddItem(Resources.Load<ItemDescriptor>("Items/Firewood"), 2);
		FrameLoop.RunFrame();
		Console.WriteLine($"Camp at {campFire.name}: the Camper waits there, life {camper.LifeComponent.Life}/{camper.LifeComponent.MaxLife}; the group has two Firewood");

		var popup = Popup.CreateAndOpen(Resources.Load<CampFirePopup>("Views/UI/CampFirePopup"), new CampFirePopupPopupParameters { campFire = campFire, heroesWaitingAtCampFire = new List<Hero> { camper } });
		PrintPopup("Campfire", popup.gameObject);
		Click(popup.transform.Find("Relight"));
		PrintPopup("Campfire, relit", popup.gameObject);

		var decksManager = GameManagers.GetManager<DecksManager>();
		Hero knight = GameManagers.GetManager<CharactersManager>().GetMainHero();
		Console.WriteLine("Knight's deck: " + string.Join(", ", decksManager.EnumerateCards(knight.DeckID).Select(c => c.CardDescriptor.name)));
		Click(popup.transform.Find("Decks"));
		var decks = Object.FindObjectOfType<CampFireDecksPopup>();
		Click(decks.transform.Find("Cards").GetChild(0));
		decks.Close();
		Console.WriteLine($"Removed for 2 hours: {campFire.HoursLeft} hours left; Knight's deck: " + string.Join(", ", decksManager.EnumerateCards(knight.DeckID).Select(c => c.CardDescriptor.name)));

		Click(popup.transform.Find("Backpack"));
		var backpack = Object.FindObjectOfType<CampFireBackpackPopup>();
		PrintPopup("Backpack", backpack.gameObject);
		backpack.Close();

		Click(popup.transform.Find("Camping").GetChild(0).Find("Recruit"));
		var recruit = Object.FindObjectOfType<RecruitHeroPopup>();
		PrintPopup("Recruit", recruit.gameObject);
		Click(recruit.transform.Find("Recruit"));
		Console.WriteLine($"Camper recruited: group of {GameManagers.GetManager<CharactersManager>().GetGroupSize()}, full: {GameManagers.GetManager<ProgressionManager>().IsGroupFull()}");
		PrintPopup("Campfire, after the recruit", popup.gameObject);

		var resting = campFire.GetComponent<InteractionComponent>().InteractionUsers.Select(u => u.Character).ToList();
		Console.WriteLine("Before resting: " + string.Join(", ", resting.Select(c => $"{c.name} {c.LifeComponent.Life}/{c.LifeComponent.MaxLife}")));
		Click(popup.transform.Find("Rest"));
		Console.WriteLine("After resting: " + string.Join(", ", resting.Select(c => $"{c.name} {c.LifeComponent.Life}/{c.LifeComponent.MaxLife}")));
		Console.WriteLine($"The fire is lit: {campFire.IsLight()}; used fires in the run: {string.Join(", ", RunSaveData.ActiveSave.usedCampFires)}");

		// The player opens the fire again and sends the Camper back to camp: the group that fights is the Knight and the Mage.
		popup = Popup.CreateAndOpen(Resources.Load<CampFirePopup>("Views/UI/CampFirePopup"), new CampFirePopupPopupParameters { campFire = campFire, heroesWaitingAtCampFire = new List<Hero>() });
		PrintPopup("Campfire, out", popup.gameObject);
		Click(popup.transform.Find("Party").GetChild(2).Find("Dismiss"));
		PrintPopup("Campfire, after the dismissal", popup.gameObject);
		popup.Close();
		FrameLoop.RunFrame();
		Console.WriteLine($"Group of {GameManagers.GetManager<CharactersManager>().GetGroupSize()}; the Camper is a {camper.GetHeroType()} again");

		// A plain fire of the island, lit: investigating there spends its hours and opens the hero-tracking map.
		CampFire fire = PlaceCamp(worldMap, CampFireType.Default);
		FrameLoop.RunFrame();
		popup = Popup.CreateAndOpen(Resources.Load<CampFirePopup>("Views/UI/CampFirePopup"), new CampFirePopupPopupParameters { campFire = fire });
		PrintPopup("Campfire " + fire.name, popup.gameObject);
		Click(popup.transform.Find("Investigate"));
		var map = Object.FindObjectOfType<CampFireMapPopup>();
		PrintPopup("Hero tracking", map.gameObject);
		map.Close();
		PrintPopup("Campfire " + fire.name + ", investigated", popup.gameObject);
		popup.Close();
		FrameLoop.RunFrame();

		FollowMarker(worldMap, knight);
		ActivateCrystal(worldMap);
	}

	/// <summary>
	/// A place of the uncharted sector is marked; the player clicks its marker and the Knight walks there.
	/// </summary>
	private static void FollowMarker(WorldMapComponent worldMap, Hero knight)
	{
		var markersManager = GameManagers.GetManager<PlayerMarkersManager>();
		// A place behind the camera, marked by the player and then unmarked: its marker waits at the screen's edge.
		var behind = new MarkerData(new TypedCoordinates<TileCoordinates>(1, 0), true);
		Mark(markersManager, behind);
		markersManager.RemoveMarker(behind);
		// The camp, a landmark known in full, marked and then unmarked: its marker shows the icon of the landmark's map part.
		HeightMapCell campCell = worldMap.HeightMap.Landmarks().First(c => c.landmark.name == "Camp");
		var camp = new MarkerData(worldMap.BuildPoiContentReference(campCell, campCell.landmark.prefab.transform));
		var campIcon = Mark(markersManager, camp).GetComponentInChildren<InventoryMapPoi>();
		Console.WriteLine($"The camp's marker shows its map part's icon {campCell.landmark.InventoryMapPoiContainers.First().poiPrefab.name}: {campIcon.name}, sprite {campIcon.GetComponent<Image>().sprite.name}");
		markersManager.RemoveMarker(camp);
		var place = new MarkerData(new TypedCoordinates<TileCoordinates>(9, 8));
		InventoryMapPoi icon = Mark(markersManager, place).GetComponentInChildren<InventoryMapPoi>();
		Click(icon.transform);
		var outline = icon.transform.Find("Marked").GetComponent<MPUIKIT.MPImageBasic>();
		Console.WriteLine($"The icon is outlined as the destination: {outline.gameObject.activeSelf}, stroke {outline.StrokeWidth}");
		bool stopped = false;
		GameManagers.GetManager<CharactersManager>().onLongDistanceMoveStopped.AddListener(() => stopped = true);
		FrameLoop.RunUntil(() => !markersManager.IsMarked(place), 2000);
		Console.WriteLine($"Marker of {place.coordinates} removed when the Knight reached tile {worldMap.ConvertToTileCoordinates(knight.transform.position)}");
		FrameLoop.RunUntil(() => stopped, 2000);
		Console.WriteLine($"The Knight stops at tile {worldMap.ConvertToTileCoordinates(knight.transform.position)}");
	}

	/// <summary>
	/// The player marks the place; the start prints its marker.
	/// </summary>
	private static PlayerMarker Mark(PlayerMarkersManager markersManager, MarkerData marked)
	{
		markersManager.AddMarker(marked);
		FrameLoop.RunFrames(2);
		PlayerMarker marker = Object.FindObjectsOfType<PlayerMarker>().First(m => m.isActiveAndEnabled && m.MarkerData == marked);
		PrintMarker(marker);
		return marker;
	}

	private static void PrintMarker(PlayerMarker marker)
	{
		var rect = marker.transform.parent as RectTransform;
		var position = ((RectTransform)marker.transform).anchoredPosition;
		bool onScreen = Mathf.Abs(position.x) < rect.sizeDelta.x * 0.5f - 1f && Mathf.Abs(position.y) < rect.sizeDelta.y * 0.5f - 1f;
		Console.WriteLine($"Marker of {marker.MarkedCoordinates}: " + (onScreen ? "on screen over the place" : "pinned to the screen's edge") + $" at {position}, icon shown: {marker.GetComponentInChildren<InventoryMapPoi>()?.gameObject.activeSelf ?? false}");
	}

	private static void ActivateCrystal(WorldMapComponent worldMap)
	{
		var progressionManager = GameManagers.GetManager<ProgressionManager>();
		var icon = Object.Instantiate(Resources.Load<InventoryMapPoi>("Views/UI/MapPoiCrystal"));
		icon.Setup(new MarkerData(CrystalTile), false);
		Console.WriteLine($"Crystal icon at {CrystalTile} blinks: {Blinks(icon)}");
		OpenStatue();
		progressionManager.SaveCrystalActivation(CrystalTile, worldMap.ConvertToWorldSpacePosition(CrystalTile));
		Console.WriteLine($"Crystal at {CrystalTile} activated: {progressionManager.GetCrystalActivatedCount()} of 3; its icon blinks: {Blinks(icon)}");
		OpenStatue();
		Object.Destroy(icon.gameObject);
	}

	/// <summary>
	/// On a restored run: the camp's fire and map icon, the crystal and the statue as the save left them.
	/// </summary>
	private static void ShowRestoredCamp(WorldMapComponent worldMap)
	{
		CampFire campFire = PlaceCamp(worldMap, CampFireType.CampingHeroes);
		FrameLoop.RunFrame();
		var campIcon = Object.Instantiate(Resources.Load<InventoryMapPoi>("Views/UI/MapPoiCampFire"));
		var tile = worldMap.ConvertToTileCoordinates(campFire.transform.position);
		campIcon.Setup(new MarkerData(new PoiContentReference(worldMap, tile, Resources.Load<GameObject>("Views/Landmarks/Camp"))), false);
		FrameLoop.RunFrame();
		Console.WriteLine($"Restored camp at {tile}: lit {campFire.IsLight()}, {campFire.HoursLeft} hours left, map icon {campIcon.GetComponent<Image>().sprite.name}");
		var progressionManager = GameManagers.GetManager<ProgressionManager>();
		Console.WriteLine($"Activated crystals: {string.Join(", ", progressionManager.EnumerateActivatedCrystalsCoordinates())}, light beams: {Object.FindObjectsOfType<LightBeam>().Length}");
		OpenStatue();
	}

	private static CampFire PlaceCamp(WorldMapComponent worldMap, CampFireType type)
	{
		HeightMapCell cell = worldMap.HeightMap.Landmarks().First(c => c.landmark.prefab.GetComponent<CampFire>()?.CampFireType == type);
		GameObject camp = worldMap.AddPrefabToWorldMap(cell.landmark.prefab, worldMap.ConvertToWorldSpacePosition(cell.coordinates), Quaternion.identity, false);
		camp.name = cell.landmark.prefab.name + " " + cell.coordinates;
		return camp.GetComponent<CampFire>();
	}

	private static void OpenStatue()
	{
		var statue = Popup.CreateAndOpen(Resources.Load<StatuePopup>("Views/UI/StatuePopup"), new StatuePopup.Parameters());
		PrintPopup("Statue", statue.gameObject);
		statue.Close();
	}

	/// <summary>
	/// Whether the icon's crystal image goes off and on within a second of frames.
	/// </summary>
	private static bool Blinks(InventoryMapPoi icon)
	{
		var image = icon.transform.Find("Crystal").gameObject;
		var seen = new HashSet<bool>();
		for (int frame = 0; frame < 40; frame++)
		{
			FrameLoop.RunFrame();
			seen.Add(image.activeSelf);
		}
		return seen.Count == 2;
	}

	/// <summary>
	/// The texts and buttons a popup shows, in the order of its tree; a hero's panel on one line.
	/// </summary>
	private static void PrintPopup(string title, GameObject popup)
	{
		FrameLoop.RunFrame();
		Console.WriteLine($"== {title}");
		PrintPopupPart(popup.transform);
	}

	private static void PrintPopupPart(Transform node)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return;
		}
		var panel = node.GetComponent<CharacterInformation>();
		var button = node.GetComponent<Button>();
		var text = node.GetComponent<TMPro.TextMeshProUGUI>();
		if (panel != null)
		{
			var character = panel.CurrentCharacter;
			var buttons = node.GetComponentsInChildren<Button>().Select(b => $" [{b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text}]");
			Console.WriteLine($"  {node.parent.name}: {character.name}, life {character.LifeComponent.Life}/{character.LifeComponent.MaxLife}" + string.Concat(buttons));
		}
		else if (button != null)
		{
			Console.WriteLine($"  [{node.GetComponentInChildren<TMPro.TextMeshProUGUI>()?.text}]" + (button.interactable ? "" : " (disabled)"));
		}
		else if (text != null)
		{
			Console.WriteLine("  " + text.text);
		}
		else
		{
			foreach (Transform child in node)
			{
				PrintPopupPart(child);
			}
		}
	}

	/// <summary>
	/// The player clicks the button, then the game runs a frame.
	/// </summary>
	private static void Click(Transform button)
	{
		string label = button.GetComponentInChildren<TMPro.TextMeshProUGUI>()?.text;
		Console.WriteLine("The player clicks " + (label != null ? $"[{label}]" : "the icon"));
		button.GetComponent<Button>().onClick.Invoke();
		FrameLoop.RunFrame();
	}
}
