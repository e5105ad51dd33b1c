/*
 * Runs a game session on the island. Awake loads the cross-run global save with ES3, restores
 * exploration attributes and crystal light beams from the active run save if one exists, and
 * caches the other managers. Start then either rebuilds the saved heroes or, on a fresh run, picks
 * a starting position and runs the onboarding coroutine. Crystal activations, hero recruitment and
 * dismissal, and battle endings change the shared run save. Starting-weapon unlocks and the pier
 * choice change globalSaveData, which is written back on those events and again in OnDestroy. The
 * public methods use managers cached in Awake, so they only work after Awake has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Animancer;
using CardEngine;
using DG.Tweening;
using ExpressionEngine;
using GameplayAttributes;
using EVROLIN.Camera;
using EVROLIN.GameUI;
using EVROLIN.GPE;
using SL.Inventory;
using EVROLIN.Navigation;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.SceneManagement;

namespace EVROLIN.Progression
{
    /// <summary>
    /// Registers itself in GameManagers so other code can fetch it, and reads and writes its own
    /// nested SaveData through ISaveInterface.
    /// </summary>
    public class ProgressionManager : MonoBehaviour, DebugGUI.IDrawDebugGUI, ISaveInterface<ProgressionManager.SaveData>
    {
        private const string startingWeaponTabGroup = "Starting Weapons";
        private const string saveDataTabGroup = "Save Data";
        private const string prefabTabGroup = "Prefabs";
        private const string heroesTabGroup = "Heroes";
        private const string lootTableTabGroup = "Loot Tables";
        
        /// <summary>
        /// Scene loaded by TerminateBattle when a battle ends in anything other than a win.
        /// </summary>
        [SerializeField] private string homeScreenScene;

        /// <summary>
        /// Only the first entry is ever spawned, and the starting-position path runs only when the
        /// list holds exactly one prefab.
        /// </summary>
        [SerializeField] private List<Hero> heroPrefabs;
        /// <summary>
        /// Its generated card list is added to the main hero's deck during onboarding.
        /// </summary>
        [SerializeField] private CardEngine.DeckDescriptor startingDeck;

        // loot tables
        [SerializeField] private CardEngine.DeckDescriptor cardsLootTable;
        [SerializeField] private ItemLootTable battleLootTable;
        public DeckDescriptor CardsLootTable => cardsLootTable;

        public ItemLootTable BattleLootTable => battleLootTable;

        /// <summary>
        /// Optional; when set, Start instantiates it under the scene canvas.
        /// </summary>
        [SerializeField] private global::GameUI.GameToolbar gameToolbarPrefab;
        
        /// <summary>
        /// Opened during onboarding when there is a starting pier or a weapon to choose from.
        /// </summary>
        [SerializeField, PrefabWithComponentPicker]
        private NewRunPopup startingPierPopup;

        /// <summary>
        /// Maps a weapon category to the prefab that TryAddToUnlockedStartingWeapon unlocks, and
        /// the first matching entry wins.
        /// </summary>
        [SerializeField] private List<StartingWeaponForCategory> startingWeaponPerCategories = new List<StartingWeaponForCategory>();
        [SerializeField]
        private List<HeroWeapon> availableStartingWeaponsPrefabs;
        [SerializeField]
        private LocalizedString newStartingWeaponNotificationTitle;
        [SerializeField]
        private LocalizedString newStartingWeaponNotificationText;

        // save data
        public RunSaveData RunSaveData => RunSaveData.ActiveSave;
        /// <summary>
        /// Outlives a single run and is stored under GlobalSaveDataSaveKey. Awake replaces this
        /// initial instance with the loaded or a fresh one.
        /// </summary>
        private GlobalSaveData globalSaveData = new();
        public GlobalSaveData GlobalSaveData => globalSaveData;

        public GameplayAttributes.AttributesComponent ExplorationAttributes => explorationAttributes;

        /// <summary>
        /// Invoked only when SaveCrystalActivation records a crystal that was not stored yet.
        /// </summary>
        [System.NonSerialized] public Animancer.UnityEvent onCrystalActivated = new UnityEvent();

        private Battle.BattleManager battleManager;
        /// <summary>
        /// Seeded from the island seed in StartNewRun, so the same island picks the same random
        /// starting position.
        /// </summary>
        private System.Random randomGenerator;

        private CharactersManager charactersManager;

        public const string GlobalSaveDataSaveKey = "GlobalSaveData";

        /// <summary>
        /// Only the attributes are copied out. Crystal activations need no copy because
        /// SaveCrystalActivation adds them straight into the active run save's
        /// progressionManagerData.
        /// </summary>
        public void WriteToSaveData(ProgressionManager.SaveData saveData)
        {
            explorationAttributes.WriteToSaveData(saveData.attributesSaveData, false);
        }

        /// <summary>
        /// Attributes come first. Then each stored crystal gets a light beam at its saved world
        /// position, with animateToTarget switched off on the beam.
        /// </summary>
        public void InitializeFromSaveData(ProgressionManager.SaveData saveData)
        {
            explorationAttributes.InitializeFromSaveData(saveData.attributesSaveData);

            foreach (var kvp in saveData.activatedCrystals)
            {
                var lightBeam = Instantiate(GlobalSettings.Settings.activationCrystalsLightBeamPrefab, kvp.Value, Quaternion.identity);
                lightBeam.GetComponent<LightBeam>().animateToTarget = false;
            }
        }

        IPrefabPools prefabPools;
        CardEngine.DecksManager decksManager;
        InventoryManager inventoryManager;
        WorldMapComponent worldMap;
        AttributesComponent explorationAttributes;
        global::GameUI.NotificationManager notificationManager;
        
        /// <summary>
        /// Upper bound checked by IsGroupFull. With the default of 3, a group of 3 heroes counts as
        /// full.
        /// </summary>
        [SerializeField] private int maxGroupSize = 3;

        public enum RunType
        {
            Invalid,
            BattleCorridor,
            WorldMap,
        }

        /// <summary>
        /// Run-scoped state. activatedCrystals maps a crystal's tile coordinates to the world
        /// position its light beam is spawned at when the save is loaded.
        /// </summary>
        public class SaveData
        {
            public AttributesSaveData attributesSaveData = new AttributesSaveData();
            public Dictionary<TypedCoordinates<TileCoordinates>, Vector3> activatedCrystals = new Dictionary<TypedCoordinates<TileCoordinates>, Vector3>();
        }

        /// <summary>
        /// Uses &gt;= rather than ==, so a group that somehow exceeds the limit still counts as
        /// full.
        /// </summary>
        public bool IsGroupFull()
        {
            return charactersManager.GetGroupSize() >= maxGroupSize;
        }
        
        /// <summary>
        /// The category picker allows a single flag and excludes the aggregate AllMeleeWeapons and
        /// AllWeapons flags, so each entry targets one weapon category.
        /// </summary>
        [System.Serializable]
        class StartingWeaponForCategory
        {
            [SingleEnumFlagSelect(excludeFlags = "AllMeleeWeapons,AllWeapons")]
            public HeroWeapon.CategoryFlags category;
            public HeroWeapon weaponPrefab;
        }

        /// <summary>
        /// Order matters here. The manager registers before anything else, the global save is
        /// loaded or created, and explorationAttributes is fetched before InitializeFromSaveData,
        /// which uses it.
        /// </summary>
        private void Awake()
        {
            GameManagers.RegisterManager(this);
            prefabPools = GameManagers.GetManager<PrefabPools>();

            // initialize global save data
            if (ES3.KeyExists(GlobalSaveDataSaveKey))
            {
                globalSaveData = ES3.Load<GlobalSaveData>(GlobalSaveDataSaveKey);
                globalSaveData.ClearObsoleteId();   // we check if any weapon serialized in the save have been "unregistered" from the pool (happens with Addressables)
            }
            else
                globalSaveData = new GlobalSaveData();

            explorationAttributes = GetComponent<AttributesComponent>();

            // Only a run that already exists has saved attributes and crystals to restore.
            if (RunSaveData.ActiveSave != null)
                InitializeFromSaveData(RunSaveData.ActiveSave.progressionManagerData);

            battleManager = GameManagers.GetManager<Battle.BattleManager>();
            charactersManager = GameManagers.GetManager<CharactersManager>();
            decksManager = GameManagers.GetManager<CardEngine.DecksManager>();
            inventoryManager = GameManagers.GetManager<InventoryManager>();
            // The world map is reached through GameManagers.WorldMap, not through a registered
            // manager.
            worldMap = GameManagers.WorldMap.GetComponent<WorldMap.WorldMapComponent>();
            notificationManager = GameManagers.GetManager<global::GameUI.NotificationManager>();
        }

        private void OnDestroy()
        {
            // Flushes globalSaveData one last time so any unlocks made since the last write are
            // persisted before the manager unregisters.
            WriteGlobalSaveData();
            GameManagers.UnregisterManager(this);
        }

        private void Start()
        {
            if (gameToolbarPrefab != null)
                GameObject.Instantiate(gameToolbarPrefab, GameManagers.SceneCanvas.transform);
            
            // Runs in Start, not Awake, so every manager and the world map cached in Awake are
            // available.
            StartNewRun();
        }

        private void WriteGlobalSaveData()
        {
            ES3.Save(GlobalSaveDataSaveKey, globalSaveData);
        }

        /// <summary>
        /// Ignores the call when there is no run save, when the coordinates are invalid, or when
        /// the crystal is already recorded. As a result, onCrystalActivated fires at most once per
        /// crystal coordinate within a run save.
        /// </summary>
        public void SaveCrystalActivation(TypedCoordinates<TileCoordinates> crystalCoordinates, Vector3 crystalPosition)
        {
            if (RunSaveData != null && crystalCoordinates.IsValid()
                                    && !RunSaveData.progressionManagerData.activatedCrystals.ContainsKey(
                                        crystalCoordinates))
            {
                RunSaveData.progressionManagerData.activatedCrystals.Add(crystalCoordinates, crystalPosition);
                onCrystalActivated.Invoke();
            }
        }

        /// <summary>
        /// Returns false instead of throwing when there is no run save or the coordinates are
        /// invalid.
        /// </summary>
        public bool IsCrystalActivated(TypedCoordinates<TileCoordinates> crystalCoordinates)
        {
            return RunSaveData != null && crystalCoordinates.IsValid()
                   && RunSaveData.progressionManagerData.activatedCrystals.ContainsKey(crystalCoordinates);
        }

        public int GetCrystalActivatedCount()
        {
            // Returns 0 when there is no active run save.
            return (RunSaveData != null) ? RunSaveData.progressionManagerData.activatedCrystals.Count : 0;
        }

        /// <summary>
        /// Lazy iterator. It reads the dictionary while being enumerated and yields nothing when
        /// there is no run save.
        /// </summary>
        public IEnumerable<TypedCoordinates<TileCoordinates>> EnumerateActivatedCrystalsCoordinates()
        {
            if (RunSaveData != null)
            {
                foreach (var keyPair in RunSaveData.progressionManagerData.activatedCrystals)
                    yield return keyPair.Key;
            }
        }

        /// <summary>
        /// The threshold is fixed at 3, so 3 or more activated crystals return true.
        /// </summary>
        public bool AreAllCrystalsActivated()
        {
            return GetCrystalActivatedCount() >= 3;
        }

        /// <summary>
        /// A card already at its maximum level returns false straight away. Otherwise a matching
        /// card in the decks is checked first, then a matching item card in the inventory, and
        /// either match is enough.
        /// </summary>
        public bool HaveCardUpgradeMaterial(CardInstance cardInstance)
        {
            if (cardInstance.HasReachMaxUpgradeLevel())
                return false;
            
            if (decksManager.FindMatchingCardForUpgrade(cardInstance) != null)
                return true;
            
            if (inventoryManager.FindMatchingItemCardForUpgrade(cardInstance) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Spawns a pooled hero on the navigation node closest to the main hero and returns
        /// silently if no valid node is found. It follows the same order as onboarding: deck id
        /// first, then the save entry, then signature cards, then the type, and the hero is
        /// activated last.
        /// </summary>
        public void AddHeroToWorldForDebug(Hero heroPrefab)
        {
            var nodeSpawnPosition = worldMap.GetComponent<NavigationGridComponentBase>().FindClosestNodeFromPosition(charactersManager.GetMainHero().transform.position, charactersManager.GetMainHero().NavigationContext, true);

            if (!nodeSpawnPosition.IsValid())
                return;

            var addedHero = prefabPools.GetFromPool(heroPrefab.gameObject).GetComponent<Hero>();
            addedHero.transform.parent = worldMap.transform;

            addedHero.transform.SetPositionAndRotation(nodeSpawnPosition.GetPosition(), Quaternion.identity);
            addedHero.GenerateDeckID();

            RunSaveData.AddHero(addedHero.gameObject);
            addedHero.GenerateSignatureCards(CardInstanceType.PermanentCard);
            addedHero.SetHeroType(Hero.HeroType.Teammate);
            addedHero.gameObject.SetActive(true);
        }

        /// <summary>
        /// True from the start of OnboardingFlow until a pier has been chosen (or the popup
        /// skipped). It goes false before the camera intro starts.
        /// </summary>
        private bool isOnboardingInProgress = false;
        public bool IsInOnboardingInProgress => isOnboardingInProgress;
        /// <summary>
        /// Coroutine that spawns the first hero at the given starting position and parks it in a
        /// locus preloader's waiting area. It gives the hero the starting deck, fills the inventory
        /// with the available and unlocked starting weapons, and may open the pier popup and wait
        /// for a choice. If the hero has a CameraModeSwitcher, it finishes with a camera intro that
        /// lasts until world streaming ends plus four seconds.
        /// </summary>
        private IEnumerator OnboardingFlow(Hero heroPrefab, PoiContentReference poiContentReference, int numberOfChartedStartingPositions)
        {
            isOnboardingInProgress = true;
            var startingPosition = poiContentReference.GetFirstComponent<StartingPosition>();

            Vector3 spawnPosition = poiContentReference.ComputePoiGaoPosition(startingPosition.gameObject);
            Quaternion spawnRotation = poiContentReference.ComputePoiGaoRotation(startingPosition.gameObject);

            var mainHero = prefabPools.GetFromPool(heroPrefab.gameObject).GetComponent<Hero>();
            mainHero.transform.parent = worldMap.transform;

            mainHero.transform.SetPositionAndRotation(spawnPosition, spawnRotation);
            mainHero.GenerateDeckID();

            RunSaveData.AddHero(mainHero.gameObject);
            mainHero.GenerateSignatureCards(CardInstanceType.PermanentCard);

            mainHero.SetHeroType(Hero.HeroType.Main);

            // The preloader is placed at the spawn point under the world map and holds the hero in
            // its waiting area.
            var locusPreloader = GameObject.Instantiate(GlobalSettings.Settings.locusPreloaderPrefab, spawnPosition, Quaternion.identity, worldMap.transform);
            locusPreloader.AddToWaitingArea(mainHero.gameObject);

            mainHero.gameObject.SetActive(true);

            decksManager.AddCardsToDeck(mainHero.DeckID, startingDeck.GenerateCardList());

            // force 1 frame wait to avoid issue with disable/enable mechanism and initialization on spawn
            do
                yield return null;
            while (!mainHero.gameObject.activeInHierarchy);

            // These weapons are offered as inventory choices. Weapons the hero already holds are
            // skipped, so they are not duplicated.
            foreach (var aWeapon in availableStartingWeaponsPrefabs)
            {
                if (mainHero.IsEquippedWithWeapon(aWeapon))
                    continue;

                var weaponObject = prefabPools.GetFromPool(aWeapon.gameObject, false);
                var weaponInstance = weaponObject.GetComponent<HeroWeapon>();
                inventoryManager.AddWeapon(weaponInstance);
            }

            // Weapons unlocked in earlier runs are stored as prefab ids in the global save and are
            // resolved back to prefabs through SaveManager.
            foreach (var weaponPrefabId in GlobalSaveData.unlockedStartingWeapons)
            {
                var weaponPrefab = SaveManager.Instance.FindPrefab(weaponPrefabId).GetComponent<HeroWeapon>();

                // check if its not already an equipped weapon
                if (mainHero.IsEquippedWithWeapon(weaponPrefab))
                    continue;

                var weaponObject = prefabPools.GetFromPool(weaponPrefab.gameObject, false);
                var weaponInstance = weaponObject.GetComponent<HeroWeapon>();
                inventoryManager.AddWeapon(weaponInstance);
            }

            // The popup opens only if at least one charted starting position exists or the
            // inventory holds a weapon. Otherwise the flow goes straight to the camera intro.
            if (numberOfChartedStartingPositions >= 1 || inventoryManager.Weapons.Count > 0)
            {
                bool pierSelected = false;
                NewRunPopup.CreateAndOpen(startingPierPopup, new NewRunPopup.Parameters()
                {
                    onPierSelected = (popup, selectedPoiContentReference) =>
                    {
                        // Setting this flag releases the wait loop below it.
                        pierSelected = true;
                        popup.Close();

                        // Once a pier is chosen, the offered weapons are removed from the
                        // inventory. Whatever the hero holds in each hand is then recorded as the
                        // starting weapons for later runs.
                        inventoryManager.ClearInventory();

                        var leftHandWeapon = mainHero.LeftHandWeapon as HeroWeapon;
                        if (leftHandWeapon != null)
                        {
                            // The existing save object is reused when present. An empty hand
                            // stores null so the previous choice is cleared.
                            if (GlobalSaveData.startingLeftHandWeaponSaveData == null)
                                GlobalSaveData.startingLeftHandWeaponSaveData = new HeroWeapon.SaveData();
                            leftHandWeapon.WriteToSaveData(GlobalSaveData.startingLeftHandWeaponSaveData);
                        }
                        else
                            GlobalSaveData.startingLeftHandWeaponSaveData = null;

                        var rightHandWeapon = mainHero.RightHandWeapon as HeroWeapon;
                        if (rightHandWeapon != null)
                        {
                            if (GlobalSaveData.startingRightHandWeaponSaveData == null)
                                GlobalSaveData.startingRightHandWeaponSaveData = new HeroWeapon.SaveData();
                            rightHandWeapon.WriteToSaveData(GlobalSaveData.startingRightHandWeaponSaveData);
                        }
                        else
                            GlobalSaveData.startingRightHandWeaponSaveData = null;

                        // Writes the weapon choice to disk right away instead of waiting for
                        // OnDestroy.
                        WriteGlobalSaveData();

                        // The hero is relocated only when the chosen pier differs from the
                        // default. It is deactivated, moved, given a new preloader at the new
                        // point and reactivated, which sends it through a waiting area again.
                        if (selectedPoiContentReference != null && selectedPoiContentReference != poiContentReference)
                        {
                            var selectedStartingPosition = selectedPoiContentReference.GetFirstComponent<StartingPosition>();

                            Vector3 newSpawnPosition = selectedPoiContentReference.ComputePoiGaoPosition(selectedStartingPosition.gameObject);
                            Quaternion newSpawnRotation = selectedPoiContentReference.ComputePoiGaoRotation(selectedStartingPosition.gameObject);

                            mainHero.gameObject.SetActive(false);

                            mainHero.transform.SetPositionAndRotation(newSpawnPosition, newSpawnRotation);

                            var locusPreloader = GameObject.Instantiate(GlobalSettings.Settings.locusPreloaderPrefab, newSpawnPosition, Quaternion.identity, worldMap.transform);
                            locusPreloader.AddToWaitingArea(mainHero.gameObject);
                            mainHero.gameObject.SetActive(true);
                        }
                    },
                    hero = mainHero,
                    numberOfChartedStartingPositions = numberOfChartedStartingPositions,
                    defaultSelection = poiContentReference,
                });

                do
                    yield return null;
                while (!pierSelected);

                // The hero may have been deactivated and reactivated by the relocation, so this
                // waits until it is active in the hierarchy again.
                do
                    yield return null;
                while (!mainHero.gameObject.activeInHierarchy);
            }

            isOnboardingInProgress = false;

            // The camera intro blocks free-roam movement and pushes a camera mode. It waits for
            // world streaming to end, holds for 4 seconds, then restores both.
            if (mainHero.TryGetComponent<CameraModeSwitcher>(out var cameraModeSwitcher))
            {
                charactersManager.BlockFreeRoamMove(true);
                cameraModeSwitcher.PushCameraMode();
            
                do
                    yield return null;
                while (worldMap.IsStreaming);

                yield return new WaitForSeconds(4.0f);

                cameraModeSwitcher.RemoveCameraMode();
                charactersManager.BlockFreeRoamMove(false);
            }
        }

        /// <summary>
        /// Creates a run save seeded from the world map if none exists, then seeds the random
        /// generator from the island seed. A save with no heroes leads to choosing a starting
        /// position; otherwise every saved hero is rebuilt.
        /// </summary>
        void StartNewRun()
        {
            if (RunSaveData.ActiveSave == null)
            {
                RunSaveData.CreateSaveData();
                RunSaveData.ActiveSave.seed = worldMap.Seed;
            }

            Debug.Log($"Starting New Run with IslandSeed = {worldMap.Seed.IslandSeed}");
            randomGenerator = new System.Random(worldMap.Seed.IslandSeed);

            // No saved heroes means this is a fresh run that needs onboarding.
            if (RunSaveData.HeroDataCount == 0)
            {
                bool startingPositionFoundAndInstantiated = false;

                if (heroPrefabs.Count == 1)
                {
                    // collect all starting positions
                    List<PoiContentReference> startingPositions = new List<PoiContentReference>();
                    PoiContentReference chartedStartingPosition = null;
                    int numberOfChartedStartingPositions = 0;

                    // Every landmark whose prefab contains a StartingPosition is collected. Those
                    // in a charted sector also count as charted, and the last one found is
                    // remembered.
                    foreach (var cell in worldMap.HeightMap.Landmarks())
                    {
                        var startingPosition = cell.landmark.prefab.GetComponentInChildren<StartingPosition>();
                        if (startingPosition != null)
                        {
                            var poiContentReference = worldMap.BuildPoiContentReference(cell, startingPosition);
                            startingPositions.Add(poiContentReference);

                            if (worldMap.GetSector(poiContentReference.Coordinates).IsCharted())
                            {
                                chartedStartingPosition = poiContentReference;
                                numberOfChartedStartingPositions++;
                            }
                        }
                    }

                    // Intels too
                    var intelsManager = GameManagers.TryGetManager<IntelsManager>();
                    if (intelsManager)
                    {
                        // An intel whose content has a StartingPosition adds to the charted count.
                        // Because intels are checked after the landmarks, the last such intel
                        // replaces the landmark choice.
                        foreach (var intel in intelsManager.Intels)
                        {
                            if (intel.contentRef != null && intel.contentRef.GetFirstComponent<StartingPosition>() != null)
                            {
                                numberOfChartedStartingPositions++;
                                chartedStartingPosition = intel.contentRef;
                            }
                        }
                    }

                    // With no charted position, a seeded random pick is taken from all the
                    // collected positions. Otherwise the last charted one is used. For example,
                    // with 2 charted landmarks and 1 intel, the count is 3, the intel's position
                    // is the default, and the popup is shown.
                    if (startingPositions.Count > 0)
                    {
                        startingPositionFoundAndInstantiated = true;

                        if (numberOfChartedStartingPositions == 0)
                        {
                            StartCoroutine(OnboardingFlow(heroPrefabs[0], Helpers.Random.GetRandomItem(randomGenerator, startingPositions), numberOfChartedStartingPositions));
                        }
                        else
                        {
                            StartCoroutine(OnboardingFlow(heroPrefabs[0], chartedStartingPosition, numberOfChartedStartingPositions));
                        }
                    }
                }
                else
                    Debug.LogWarning("You can't use starting position with multiple Hero prefabs, fallbacking on the old spawn code");

                // Reached when the hero prefab count is not one or no landmark holds a
                // StartingPosition.
                if (!startingPositionFoundAndInstantiated)
                    Debug.LogError("No starting position found, spawning heroes in the world map");
            }
            else
            {
                // Each saved hero is pulled from the pool by its prefab GUID and restored from its
                // data. Its preloader is placed at the position restored from that data.
                foreach (var heroSaveData in RunSaveData.EnumerateHeroData())
                {
                    var heroPrefab = SaveManager.Instance.FindPrefab(heroSaveData.heroPrefabGuid);

                    if (heroPrefab != null)
                    {
                        var hero = prefabPools.GetFromPool(heroPrefab).GetComponent<Hero>();
                        hero.transform.parent = worldMap.transform;

                        hero.InitializeFromSaveData(heroSaveData);
                        
                        // Given only to the main hero's preloader, so the default camera mode is
                        // pushed once that hero leaves the waiting area.
                        void OnLeaveWaitingArea()
                        {
                            var cameraManager = GameManagers.GetManager<CameraManager>();
                            cameraManager.TryPushDefaultCameraMode();
                        }

                        var locusPreloader = GameObject.Instantiate(GlobalSettings.Settings.locusPreloaderPrefab, hero.transform.position, Quaternion.identity, worldMap.transform);
                        locusPreloader.AddToWaitingArea(hero.gameObject, hero.GetHeroType() == Hero.HeroType.Main ? OnLeaveWaitingArea : null);

                        hero.gameObject.SetActive(true);
                    }
                    else
                        Debug.LogError($"Invalid Hero prefab in save: {heroSaveData.heroPrefabGuid}");
                }
            }
        }

        /// <summary>
        /// The weapon is checked against each category in order, and only the first match is
        /// considered. If that category's prefab is already unlocked the loop stops and false is
        /// returned. Otherwise the prefab id is stored, the global save is written and a
        /// notification is queued.
        /// </summary>
        public bool TryAddToUnlockedStartingWeapon(HeroWeapon weapon)
        {
            foreach (var weaponPerCategory in startingWeaponPerCategories)
            {
                if (weapon.MatchFilter(weaponPerCategory.category))
                {
                    // What gets unlocked is the category's configured prefab, not the weapon
                    // passed in.
                    var prefabId = weaponPerCategory.weaponPrefab.GetPrefabId();

                    if (GlobalSaveData.unlockedStartingWeapons.Contains(prefabId))
                        break;

                    GlobalSaveData.unlockedStartingWeapons.Add(prefabId);
                    WriteGlobalSaveData();
                    
                    newStartingWeaponNotificationText["weaponName"] = weaponPerCategory.weaponPrefab.weaponName;
                    notificationManager.EnqueueNotification(global::GameUI.NotificationType.Information, newStartingWeaponNotificationTitle, newStartingWeaponNotificationText);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A castaway is removed from its sector's castaway list and its interaction component is
        /// disabled. A wandering hero is handed to its sector's RecruitWanderingHero. Both then
        /// become teammates, are added to the run save and get signature cards. Registration with
        /// CharactersManager can be skipped by passing false.
        /// </summary>
        public void RecruitHero(Hero hero, bool registerToCharacterManager = true)
        {
            if (hero.GetHeroType() == Hero.HeroType.CastAway)
            {
                if (hero.TryGetComponent<Locus>(out var heroLocus))
                    heroLocus.GetActualSector().RemoveFromCastAwayHeroes(hero);

                if (hero.TryGetComponent<InteractionComponent>(out var interactionComponent))
                    interactionComponent.enabled = false;
            }

            if (hero.GetHeroType() == Hero.HeroType.Wandering)
            {
                if (hero.TryGetComponent<Locus>(out var locus))
                    locus.GetActualSector().RecruitWanderingHero(hero);
            }
            
            hero.SetHeroType(Hero.HeroType.Teammate);
            RunSaveData.AddHero(hero.gameObject);
            hero.GenerateSignatureCards(CardInstanceType.PermanentCard);
            
            if (registerToCharacterManager)
                GameManagers.GetManager<CharactersManager>().RegisterCharacter(hero);
        }

        /// <summary>
        /// The new type is set first, so the checks below test the type after dismissal. The hero's
        /// deck and save entry are removed and the hero is unregistered. A castaway goes back on
        /// its sector's list with interaction re-enabled and anchors regenerated. A dead hero joins
        /// the castaway list with its interaction component left unchanged.
        /// </summary>
        public void DismissHero(Hero hero, Hero.HeroType heroTypeAfterDismissal)
        {
            hero.SetHeroType(heroTypeAfterDismissal);
            
            decksManager.RemoveDeck(hero.DeckID);
            RunSaveData.RemoveHero(hero.gameObject);

            GameManagers.GetManager<CharactersManager>().UnRegisterCharacter(hero);

            if (hero.GetHeroType() == Hero.HeroType.CastAway)
            {
                if (hero.TryGetComponent<Locus>(out var heroLocus))
                    heroLocus.GetActualSector().AddToCastAwayHeroes(hero);

                if (hero.TryGetComponent<InteractionComponent>(out var interactionComponent))
                {
                    interactionComponent.enabled = true;
                    interactionComponent.GenerateAnchorsAroundGameObject();
                }
            }
            else if (hero.GetHeroType() == Hero.HeroType.DeadHero)
            {
                if (hero.TryGetComponent<Locus>(out var locus))
                    locus.GetActualSector().AddToCastAwayHeroes(hero);
            }
        }

        /// <summary>
        /// The win status is captured before StopBattle is called, and that captured value picks
        /// the branch. On a win, the battle sector is marked cleared, the run is autosaved and the
        /// selection is reset. In any other case, the run save is cleared if autosave is on and the
        /// home scene is loaded.
        /// </summary>
        public void TerminateBattle()
        {
            bool wasPlayedToVictory = battleManager.battleStatus == Battle.BattleManager.BattleStatus.Won;

            battleManager.StopBattle();

            if (wasPlayedToVictory)
            {
                if (battleManager.BattleSector != null)
                {
                    battleManager.BattleSector.SetCleared(true);
                    SaveDataSingleton<RunSaveData>.AutoSave();
                }

                charactersManager.SetCurrentSelection(null);
            }
            else
            {
                if (SaveDataSingleton<RunSaveData>.ActiveSave.autoSave)
                    SaveDataSingleton<RunSaveData>.ClearSaveData();

                Transition.LoadLevel(homeScreenScene, 1, Color.black);
            }
        }

        /// <summary>
        /// Adds each frame's delta time while a run save exists, so runDuration is in seconds. At
        /// 60 fps, about 0.0167 is added per frame.
        /// </summary>
        void Update()
        {
            if (RunSaveData != null)
                RunSaveData.runDuration += Time.deltaTime;
        }

        public string GetDebugGUIName() { return "ProgressionManager"; }
        /// <summary>
        /// Shows the run counters and the challenge expression. When the main hero has a Locus, the
        /// expression is evaluated against the battle attributes and the hero's current sector, and
        /// every public instance property declared on the context is listed through reflection.
        /// </summary>
        public void DrawDebugGUI()
        {
            DebugGUI.Helpers.LabelField("Days on the Island", RunSaveData.numberOfDaysSpentOnTheIsland);
            DebugGUI.Helpers.LabelField("Number of battle Won", RunSaveData.numberOfBattleWon);
            DebugGUI.Helpers.LabelField("Number of battle Won Today", RunSaveData.numberOfBattleWonToday);
            DebugGUI.Helpers.LabelField("Number of Wandering Heroes Spawned", RunSaveData.numberOfWanderingHeroesSpawned);
            
            GUILayout.Label("Challenge");
            DebugGUI.Helpers.BeginIndent();
            DebugGUI.Helpers.LabelField("Expression", GlobalSettings.GameplaySettings.challengeExpression);
            
            if (charactersManager.GetMainHero() != null && charactersManager.GetMainHero().TryGetComponent<Locus>(out var locus))
            {
                var expressionContext = new ChallengeExpressionContext(battleManager.AttributesComponent, locus.GetActualSector());
                int result = GlobalSettings.GameplaySettings.challengeExpression.Evaluate(() => expressionContext);
                DebugGUI.Helpers.LabelField("Result", result);
                foreach (var property in expressionContext.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    DebugGUI.Helpers.LabelField(property.Name, property.GetValue(expressionContext));
                }
                
            }
            DebugGUI.Helpers.EndIndent();
        }
    }
}
