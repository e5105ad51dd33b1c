// The start as a run: with no save it builds the run's scene (Views/Run), which starts a new run; the onboarding takes
// the first weapon and the first pier the popup offers, the main hero recruits a castaway, and the group fights the
// goblins of the battle sector. A won battle clears the sector and autosaves; run again, the saved run is restored.
using System;
using System.Linq;
using Battle;
using CardEngine;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.Navigation;
using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Program
{
	/// <summary>
	/// Builds the run and, for a new run, brings the group and the goblins to the battle sector; returns null when a
	/// saved run was restored.
	/// </summary>
	private static BattleManager StartRun(out Hero[] heroes, out Monster[] goblins)
	{
		Console.WriteLine("Save file: " + ES3.FilePath);
		bool restored = RunSaveData.LoadSaveData();
		Object.Instantiate(Resources.Load<GameObject>("Views/Run"));
		var charactersManager = GameManagers.GetManager<CharactersManager>();
		var progressionManager = GameManagers.GetManager<ProgressionManager>();
		var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
		var grid = worldMap.GetComponent<NavigationGridComponentBase>();
		heroes = null;
		goblins = null;
		if (restored)
		{
			FrameLoop.RunUntil(() => charactersManager.GetGroupSize() == RunSaveData.ActiveSave.HeroDataCount, 100);
			Console.WriteLine($"Restored run: {RunSaveData.ActiveSave.runDuration:0.0} s played, sectors cleared: {string.Join(", ", RunSaveData.ActiveSave.clearedSectors)}");
			foreach (Hero hero in charactersManager.Heroes)
			{
				PrintHero(hero, worldMap);
			}
			ShowRestoredCamp(worldMap);
			Console.WriteLine("Discovered cards: " + string.Join(", ", progressionManager.GlobalSaveData.discoveredCards));
			return null;
		}

		FrameLoop.RunUntil(() => Object.FindObjectOfType<NewRunPopup>() != null, 100);
		var popup = Object.FindObjectOfType<NewRunPopup>();
		Console.WriteLine("Starting weapons offered: " + string.Join(", ", popup.Weapons.Select(w => w.weaponName.GetLocalizedString())));
		Console.WriteLine("Piers offered: " + string.Join(", ", popup.Piers.Select(p => p.Coordinates)));
		HeroWeapon weapon = popup.Weapons[0];
		Console.WriteLine($"Chosen: {weapon.weaponName.GetLocalizedString()}, pier {popup.Piers[0].Coordinates}");
		popup.EquipWeapon(weapon);
		popup.SelectPier(popup.Piers[0]);
		popup.Confirm();
		FrameLoop.RunUntil(() => !progressionManager.IsInOnboardingInProgress && charactersManager.GetMainHero() != null, 100);
		Hero mainHero = charactersManager.GetMainHero();
		mainHero.name = "Knight";
		Console.Write("Main hero spawned: ");
		PrintHero(mainHero, worldMap);

		// A castaway waits on the island; the main hero recruits it.
		var castAway = Object.Instantiate(Resources.Load<GameObject>("Views/Mage"), worldMap.transform).GetComponent<Hero>();
		castAway.name = "Mage";
		castAway.GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(2, 8)));
		castAway.SetHeroType(Hero.HeroType.CastAway);
		castAway.GenerateDeckID();
		progressionManager.RecruitHero(castAway);
		Console.Write("Recruited: ");
		PrintHero(castAway, worldMap);

		VisitCampAndMap(worldMap);

		// The group walks into the battle sector, where two goblins wait.
		heroes = charactersManager.Heroes.ToArray();
		for (int i = 0; i < heroes.Length; i++)
		{
			heroes[i].GetComponent<LocomotionComponent>().SnapToCell(grid.GetNavigationNode(new GridNodeID(0, 1 + i)));
			Watch(heroes[i]);
		}
		goblins = new[] { Place<Monster>(grid, "Goblin", "Goblin 1", 5, 1), Place<Monster>(grid, "Goblin", "Goblin 2", 5, 2) };
		return worldMap.GetComponentInChildren<BattleManager>();
	}

	private static void StartBattleInSector(BattleManager battleManager, Hero[] heroes, Monster[] goblins)
	{
		var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
		Sector sector = worldMap.GetSector(worldMap.ConvertToTileCoordinates(goblins[0].transform.position));
		Console.WriteLine($"Battle in sector {sector.Coordinates}: {string.Join(", ", heroes.Select(h => h.name))} against {string.Join(", ", goblins.Select(g => g.name))}");
		battleManager.StartBattle(heroes, goblins, sector);
	}

	/// <summary>
	/// After the battle: what TerminateBattle left, the sector and the save.
	/// </summary>
	private static void EndRun(BattleManager battleManager)
	{
		FrameLoop.RunFrame();
		var worldMap = GameManagers.WorldMap?.GetComponent<WorldMapComponent>();
		if (worldMap == null)
		{
			Console.WriteLine($"Run lost: back to {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, save kept: {ES3.KeyExists(nameof(RunSaveData))}");
			return;
		}
		Sector sector = battleManager.BattleSector;
		Console.WriteLine($"Sector {sector.Coordinates} cleared: {sector.IsCleared()}");
		Console.WriteLine($"Autosave written: {ES3.KeyExists(nameof(RunSaveData))}, {RunSaveData.ActiveSave.HeroDataCount} heroes, {RunSaveData.ActiveSave.runDuration:0.0} s played");
	}

	/// <summary>
	/// The player quits: every object of the scene is destroyed and gets OnDestroy, where the progression writes the
	/// global save.
	/// </summary>
	private static void Quit()
	{
		FrameLoop.Reset();
		Console.WriteLine("Quit; discovered cards in the global save: " + string.Join(", ", ES3.Load<GlobalSaveData>(ProgressionManager.GlobalSaveDataSaveKey).discoveredCards));
	}

	private static void PrintHero(Hero hero, WorldMapComponent worldMap)
	{
		var decksManager = GameManagers.GetManager<DecksManager>();
		var weapons = new[] { hero.RightHandWeapon, hero.LeftHandWeapon }.OfType<HeroWeapon>().Select(w => w.GetPrefabId());
		Console.WriteLine($"{hero.GetPrefabId()} ({hero.GetHeroType()}) at tile {worldMap.ConvertToTileCoordinates(hero.transform.position)}, life {hero.LifeComponent.Life}/{hero.LifeComponent.MaxLife}, armor {hero.LifeComponent.Armor}, "
		                  + $"weapons {string.Join(", ", weapons)}, deck {string.Join(", ", decksManager.EnumerateCards(hero.DeckID).Select(c => c.CardDescriptor.name))}");
	}
}
