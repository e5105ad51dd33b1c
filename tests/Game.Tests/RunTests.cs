/*
 * Plays a run from a blank state on the Views/Run island. The constructor resets the frame loop,
 * deletes the save file, loads run data and spawns the run prefab, after which the tests wait for
 * the new-run popup. Helpers onboard the main hero with the first offered weapon, spawn a Mage
 * castaway on a given tile, and start and end a one-goblin battle. Managers are looked up through
 * GameManagers on every access, so after a reset and a reload the lookup is done again. The tests
 * check the hero, deck, global and run saves, sectors and active scene that the run leaves.
 */
using System.IO;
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
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A run on the island of Views/Run (12x12 tiles, sectors of 6: (0,1) charted with a pier at
    /// tile (1,7), (1,1) with a pier at (7,7), (0,0) the battle sector), with no save file: the
    /// Knight lands, is offered the Shield, and the run's scene holds a battle manager.
    /// </summary>
    public class RunTests
    {
        /// <summary>
        /// Runs before every test, so each one starts from a reset frame loop and no save file. The
        /// result of LoadSaveData is ignored here, unlike in the reload test.
        /// </summary>
        public RunTests()
        {
            FrameLoop.Reset();
            File.Delete(ES3.FilePath);
            RunSaveData.LoadSaveData();
            Object.Instantiate(Resources.Load<GameObject>("Views/Run"));
        }

        private ProgressionManager Progression => GameManagers.GetManager<ProgressionManager>();

        private CharactersManager Characters => GameManagers.GetManager<CharactersManager>();

        private WorldMapComponent Map => GameManagers.WorldMap.GetComponent<WorldMapComponent>();

        private DecksManager DecksManager => GameManagers.GetManager<DecksManager>();

        /// <summary>
        /// Waits up to 60 frames for a NewRunPopup to exist and fails the test if none appears.
        /// </summary>
        private NewRunPopup OpenedPopup()
        {
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<NewRunPopup>() != null, 60));
            return Object.FindObjectOfType<NewRunPopup>();
        }

        /// <summary>
        /// Equips the first offered weapon, confirms, then waits until onboarding is over and a
        /// main hero is registered.
        /// </summary>
        private Hero Onboard()
        {
            var popup = OpenedPopup();
            popup.EquipWeapon(popup.Weapons[0]);
            popup.Confirm();
            Assert.True(FrameLoop.RunUntil(() => !Progression.IsInOnboardingInProgress && Characters.GetMainHero() != null, 60));
            return Characters.GetMainHero();
        }

        /// <summary>
        /// Spawns a Mage snapped to node (x, y) of the map's navigation grid, marks it as a
        /// castaway and gives it a new deck ID. Nothing here registers or recruits it.
        /// </summary>
        private Hero CastAway(int x, int y)
        {
            var hero = Object.Instantiate(Resources.Load<GameObject>("Views/Mage")).GetComponent<Hero>();
            hero.GetComponent<LocomotionComponent>().SnapToCell(Map.GetComponent<NavigationGridComponentBase>().GetNavigationNode(new GridNodeID(x, y)));
            hero.SetHeroType(Hero.HeroType.CastAway);
            hero.GenerateDeckID();
            return hero;
        }

        /// <summary>
        /// A battle in the battle sector against one goblin, ended by killing the goblin or the heroes.
        /// </summary>
        private BattleManager FightAndEnd(bool heroesWin)
        {
            // Uses the battle manager under the map and a goblin snapped to tile (5,1). The battle
            // takes place in the sector containing that tile.
            var battleManager = Map.GetComponentInChildren<BattleManager>();
            var goblin = Object.Instantiate(Resources.Load<GameObject>("Views/Goblin")).GetComponent<Monster>();
            goblin.GetComponent<LocomotionComponent>().SnapToCell(Map.GetComponent<NavigationGridComponentBase>().GetNavigationNode(new GridNodeID(5, 1)));
            // Takes every current hero as the battle's hero side. The same array is the list of
            // characters killed when the heroes lose.
            var heroes = Characters.Heroes.ToArray();
            battleManager.StartBattle(heroes, new[] { goblin }, Map.GetSector(new TypedCoordinates<TileCoordinates>(5, 1)));
            Assert.True(FrameLoop.RunUntil(() => battleManager.IsInPhase(TurnPhase.HeroesTurn), 600));
            // Kills either the goblin or every hero with an empty damage context, then waits up to
            // 600 frames for the battle to end.
            foreach (Character dead in heroesWin ? new Character[] { goblin } : heroes)
            {
                dead.LifeComponent.Kill(new DamageContext());
            }
            Assert.True(FrameLoop.RunUntil(() => !battleManager.IsInBattle(), 600));
            return battleManager;
        }

        [Fact]
        public void ANewRunLandsTheMainHeroWithTheStartingDeckAndTheChosenWeapon()
        {
            var popup = OpenedPopup();
            // The only weapon offered is the Shield, and the single pier is at tile (1,7).
            Assert.Equal(new[] { "Shield" }, popup.Weapons.Select(w => w.GetPrefabId()));
            Assert.Equal(new TypedCoordinates<TileCoordinates>(1, 7), popup.Piers.Single().Coordinates);
            popup.EquipWeapon(popup.Weapons[0]);
            popup.Confirm();
            Assert.True(FrameLoop.RunUntil(() => !Progression.IsInOnboardingInProgress && Characters.GetMainHero() != null, 60));

            Hero knight = Characters.GetMainHero();
            // The hero lands on the pier's tile.
            Assert.Equal(new TypedCoordinates<TileCoordinates>(1, 7), Map.ConvertToTileCoordinates(knight.transform.position));
            Assert.Equal(new[] { "Focus", "Strike", "Strike", "Strike", "Strike", "Mend" }, DecksManager.EnumerateCards(knight.DeckID).Select(c => c.CardDescriptor.name));
            Assert.Equal("Shield", ((HeroWeapon)knight.LeftHandWeapon).GetPrefabId());
            // The chosen weapon goes to the hand, not the inventory. The global save remembers it
            // as the starting left-hand weapon.
            Assert.Empty(GameManagers.GetManager<SL.Inventory.InventoryManager>().Weapons);
            Assert.Equal("Shield", Progression.GlobalSaveData.startingLeftHandWeaponSaveData.prefabId);
            Assert.Equal(1, RunSaveData.ActiveSave.HeroDataCount);
            Assert.Equal(42, RunSaveData.ActiveSave.seed.IslandSeed);
        }

        [Fact]
        public void AWonBattleClearsItsSectorAndAutosavesAndTheSaveRestoresTheRun()
        {
            Hero knight = Onboard();
            // 7 weapon damage against the Knight's 2 armor costs 5 life, which is why the restored
            // hero below has 15 of 20.
            knight.LifeComponent.ApplyDamage(new DamageContext(7, null, null, DamageType.Weapon));
            FightAndEnd(heroesWin: true);

            // Winning clears the battle's sector and writes the run save key.
            Assert.True(Map.GetSector(new TypedCoordinates<TileCoordinates>(5, 1)).IsCleared());
            Assert.True(ES3.KeyExists(nameof(RunSaveData)));

            // After the reset, LoadSaveData must find the autosave. The fresh run prefab then
            // brings back one hero instead of opening the new-run popup.
            FrameLoop.Reset();
            Assert.True(RunSaveData.LoadSaveData());
            Object.Instantiate(Resources.Load<GameObject>("Views/Run"));
            Assert.True(FrameLoop.RunUntil(() => Characters.GetGroupSize() == 1, 60));
            Hero restored = Characters.GetMainHero();
            Assert.Null(Object.FindObjectOfType<NewRunPopup>());
            Assert.Equal(15, restored.LifeComponent.Life);
            Assert.Equal(20, restored.LifeComponent.MaxLife);
            Assert.Equal("Shield", ((HeroWeapon)restored.LeftHandWeapon).GetPrefabId());
            // The restored deck holds the same six cards as the starting deck.
            Assert.Equal(6, DecksManager.EnumerateCards(restored.DeckID).Count());
            Assert.True(Map.GetSector(new TypedCoordinates<TileCoordinates>(5, 1)).IsCleared());
        }

        [Fact]
        public void ACardDiscoveredInARunIsInTheGlobalSaveOnceTheRunsSceneIsDestroyed()
        {
            Progression.GlobalSaveData.AddToDiscoveredCards(Resources.Load<CardDescriptor>("Cards/Charge"));
            // Recording a discovered card does not write the global save by itself.
            Assert.False(ES3.KeyExists(ProgressionManager.GlobalSaveDataSaveKey));

            FrameLoop.Reset();

            // The reset writes the global save, with Charge as its only discovered card.
            Assert.Equal(new[] { "Charge" }, ES3.Load<GlobalSaveData>(ProgressionManager.GlobalSaveDataSaveKey).discoveredCards);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ALostBattleWipesAnAutosaveRunAndReturnsHome(bool autoSave)
        {
            Onboard();
            // An explicit save is written first, so the run save key exists before the loss.
            RunSaveData.ActiveSave.autoSave = autoSave;
            RunSaveData.AutoSave();
            FightAndEnd(heroesWin: false);

            // With autosave on, losing deletes the run save key and clears the active save. With
            // it off, both survive. In both cases the game goes back to the HomeScreen scene.
            Assert.Equal(!autoSave, ES3.KeyExists(nameof(RunSaveData)));
            Assert.Equal(autoSave, RunSaveData.ActiveSave == null);
            Assert.Equal("HomeScreen", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AGroupOfThreeIsFull()
        {
            Onboard();
            // The main hero plus one recruit make two and the group is not full. A second recruit
            // makes three, which is full.
            Progression.RecruitHero(CastAway(2, 8));
            Assert.False(Progression.IsGroupFull());
            Progression.RecruitHero(CastAway(2, 9));
            Assert.True(Progression.IsGroupFull());
        }

        [Fact]
        public void DismissingAHeroRemovesItsDeckAndItsSave()
        {
            Onboard();
            Hero mage = CastAway(2, 8);
            Progression.RecruitHero(mage);
            // The recruited castaway brings a six-card deck under its own deck ID.
            Assert.Equal(6, DecksManager.EnumerateCards(mage.DeckID).Count());

            // Dismissing empties that deck, leaves only the main hero in the run save and drops
            // the mage from the heroes.
            Progression.DismissHero(mage, Hero.HeroType.CastAway);
            Assert.Empty(DecksManager.EnumerateCards(mage.DeckID));
            Assert.Equal(1, RunSaveData.ActiveSave.HeroDataCount);
            Assert.DoesNotContain(mage, Characters.Heroes);
        }

        [Fact]
        public void AStartingWeaponIsUnlockedOnceAndOfferedToTheNextRun()
        {
            var axe = Resources.Load<HeroWeapon>("Views/Weapons/Axe");
            // The Axe is added only the first time. The Shield is refused as well, so the list
            // holds just the Axe and one notification is raised.
            Assert.True(Progression.TryAddToUnlockedStartingWeapon(axe));
            Assert.False(Progression.TryAddToUnlockedStartingWeapon(axe));
            Assert.False(Progression.TryAddToUnlockedStartingWeapon(Resources.Load<HeroWeapon>("Views/Weapons/Shield")));
            Assert.Equal(new[] { "Axe" }, Progression.GlobalSaveData.unlockedStartingWeapons);
            Assert.Equal(1, GameManagers.GetManager<GameUI.NotificationManager>().Count);

            // The next new-run popup offers the Shield first, then the unlocked Axe.
            Assert.Equal(new[] { "Shield", "Axe" }, OpenedPopup().Weapons.Select(w => w.GetPrefabId()));
        }
    }
}
