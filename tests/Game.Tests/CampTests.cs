/*
 * Starts a new run from Views/Run through the NewRunPopup, then checks camp fires, the statue,
 * player markers and map icons against the run save in RunSaveData. The constructor resets the
 * frame loop and deletes the ES3 save file before loading, so each test begins with no saved run.
 * Tests that read Map or Characters call Onboard first, which waits until onboarding has ended and
 * a main hero exists. PlaceCamp, OpenCampFire and Click each run a frame after acting, so the
 * asserts that follow see the state after that frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVROLIN;
using EVROLIN.GameUI;
using EVROLIN.GPE;
using EVROLIN.Navigation;
using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using GameUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The camp, the statue and the map of a new run on Views/Run: the Knight lands on the pier at tile (1, 7), next to
    /// the camp's tile (2, 7) (a fire of camping heroes, found out: 8 hours once lit); removing a card costs 2 hours,
    /// resting heals 2.5 life per hour left.
    /// </summary>
    public class CampTests
    {
        /// <summary>
        /// The camp landmark's tile: the landmark test finds it in the run's height map, and
        /// PlaceCamp puts a camp prefab at the same tile.
        /// </summary>
        private static readonly TypedCoordinates<TileCoordinates> CampTile = new TypedCoordinates<TileCoordinates>(2, 7);

        public CampTests()
        {
            FrameLoop.Reset();
            // Removing the save file first keeps a run saved by an earlier test from being loaded.
            File.Delete(ES3.FilePath);
            RunSaveData.LoadSaveData();
        }

        private WorldMapComponent Map => GameManagers.WorldMap.GetComponent<WorldMapComponent>();

        private CharactersManager Characters => GameManagers.GetManager<CharactersManager>();

        /// <summary>
        /// Takes the popup's first weapon and confirms; the main hero is returned only once it
        /// exists and onboarding is over.
        /// </summary>
        private Hero Onboard()
        {
            Object.Instantiate(Resources.Load<GameObject>("Views/Run"));
            Assert.True(FrameLoop.RunUntil(() => Object.FindObjectOfType<NewRunPopup>() != null, 60));
            var popup = Object.FindObjectOfType<NewRunPopup>();
            popup.EquipWeapon(popup.Weapons[0]);
            popup.Confirm();
            Assert.True(FrameLoop.RunUntil(() => !GameManagers.GetManager<ProgressionManager>().IsInOnboardingInProgress && Characters.GetMainHero() != null, 60));
            return Characters.GetMainHero();
        }

        private CampFire PlaceCamp()
        {
            var camp = Map.AddPrefabToWorldMap(Resources.Load<GameObject>("Views/Landmarks/Camp"), Map.ConvertToWorldSpacePosition(CampTile), Quaternion.identity, false);
            FrameLoop.RunFrame();
            return camp.GetComponent<CampFire>();
        }

        /// <summary>
        /// Builds a Mage standing on tile (x, y) as a castaway, takes it out of the registered
        /// characters and gives it its own deck, so it is not one of Characters.Heroes until
        /// recruited.
        /// </summary>
        private Hero CastAway(int x, int y)
        {
            var hero = Object.Instantiate(Resources.Load<GameObject>("Views/Mage")).GetComponent<Hero>();
            hero.GetComponent<LocomotionComponent>().SnapToCell(Map.GetComponent<NavigationGridComponentBase>().GetNavigationNode(new GridNodeID(x, y)));
            hero.SetHeroType(Hero.HeroType.CastAway);
            Characters.UnRegisterCharacter(hero);
            hero.GenerateDeckID();
            return hero;
        }

        /// <summary>
        /// The heroes passed in are the ones the popup lists as waiting at the fire.
        /// </summary>
        private static CampFirePopup OpenCampFire(CampFire campFire, params Hero[] waiting)
        {
            var popup = Popup.CreateAndOpen(Resources.Load<CampFirePopup>("Views/UI/CampFirePopup"), new CampFirePopupPopupParameters { campFire = campFire, heroesWaitingAtCampFire = waiting.ToList() });
            FrameLoop.RunFrame();
            return popup;
        }

        /// <summary>
        /// Invokes the button's onClick directly rather than sending input, then lets a frame pass.
        /// </summary>
        private static void Click(Component popup, string path)
        {
            popup.transform.Find(path).GetComponent<Button>().onClick.Invoke();
            FrameLoop.RunFrame();
        }

        [Fact]
        public void RestingHealsTheHeroesByTheFireByTheHoursLeftAndPutsItOut()
        {
            Hero knight = Onboard();
            CampFire campFire = PlaceCamp();
            // Relighting gives the 8 hours; spending 6 leaves 2, which the Rest label shows.
            campFire.Relight();
            Assert.True(campFire.TryUseHours(6));
            // The damage takes the Knight below full life so that the rest has life to give back.
            knight.LifeComponent.ApplyDamage(new DamageContext(12, null, null, DamageType.Weapon));
            int lifeBefore = knight.LifeComponent.Life;

            var popup = OpenCampFire(campFire);
            Assert.Equal("Rest (2 h)", popup.transform.Find("Rest").GetComponentInChildren<TextMeshProUGUI>().text);
            Click(popup, "Rest");

            // Two hours left at 2.5 life an hour heal 5.
            Assert.Equal(lifeBefore + 5, knight.LifeComponent.Life);
            Assert.False(campFire.IsLight());
            Assert.Equal(new[] { CampTile }, RunSaveData.ActiveSave.usedCampFires);
            // Unity's overloaded == is true for a destroyed object, so this checks that resting
            // closed the popup; Assert.Null would see the managed reference.
            Assert.True(popup == null);
        }

        [Theory]
        [InlineData(0, "The statue is dark: no crystal is activated.")]
        [InlineData(1, "The statue glows faintly: some crystals are activated.")]
        [InlineData(3, "The statue shines: every crystal is activated.")]
        public void TheStatueShowsHowManyCrystalsAreActivatedAndAllOfThemOpenTheEnd(int activated, string text)
        {
            Onboard();
            var progression = GameManagers.GetManager<ProgressionManager>();
            // Each activation is saved at its own tile, (10, 0), (10, 1) and so on; with three the
            // statue reports every crystal and shows Activate.
            for (int i = 0; i < activated; i++)
            {
                var crystal = new TypedCoordinates<TileCoordinates>(10, i);
                progression.SaveCrystalActivation(crystal, Map.ConvertToWorldSpacePosition(crystal));
            }

            var statue = Popup.CreateAndOpen(Resources.Load<StatuePopup>("Views/UI/StatuePopup"), new StatuePopup.Parameters());
            FrameLoop.RunFrame();
            Assert.Equal(text, statue.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal(activated == 3, statue.transform.Find("Activate").gameObject.activeSelf);
            if (activated == 3)
            {
                Click(statue, "Activate");
                Assert.NotNull(Object.FindObjectOfType<EndGamePopup>());
            }
        }

        [Fact]
        public void AMarkedPlaceIsFollowedOnScreenAndUnmarkedWhenTheMainHeroComesNear()
        {
            Hero knight = Onboard();
            var markers = GameManagers.GetManager<PlayerMarkersManager>();
            var place = new MarkerData(new TypedCoordinates<TileCoordinates>(9, 8));
            markers.AddMarker(place);
            // Two frames let the marker's on-screen icon be created and placed before it is looked
            // up.
            FrameLoop.RunFrames(2);
            // Only the active icon for this marker is taken, since other icons for the same data
            // can exist.
            InventoryMapPoi icon = Object.FindObjectsOfType<InventoryMapPoi>().First(i => i.isActiveAndEnabled && i.MarkerData == place);
            PlayerMarker marker = icon.GetComponentInParent<PlayerMarker>();
            Assert.NotEqual(Vector2.zero, ((RectTransform)marker.transform).anchoredPosition);

            icon.GetComponent<Button>().onClick.Invoke();
            // Clicking the icon sends the main hero walking to the place as a long-distance
            // destination.
            Assert.True(Characters.IsLongDistanceDestination(place));
            // Up to 2000 frames for the walk; arriving near the place removes the mark.
            Assert.True(FrameLoop.RunUntil(() => !markers.IsMarked(place), 2000));

            Assert.True(Vector2.Distance(Map.ConvertToTileCoordinates(knight.transform.position), place.coordinates) < 2f);
            Assert.False(marker.isActiveAndEnabled);
            // Arriving raises exactly one notification.
            Assert.Equal(1, GameManagers.GetManager<NotificationManager>().Count);
        }

        [Fact]
        public void AMarkerForALandmarkShowsTheIconOfTheLandmarksMapPart()
        {
            Onboard();
            HeightMapCell cell = Map.HeightMap.Landmarks().First(c => c.coordinates == CampTile);
            // The marker points at the landmark's own content reference, so its icon is chosen
            // from the landmark's prefab.
            var camp = new MarkerData(Map.BuildPoiContentReference(cell, cell.landmark.prefab.transform));
            GameManagers.GetManager<PlayerMarkersManager>().AddMarker(camp);
            FrameLoop.RunFrames(2);

            PlayerMarker marker = Object.FindObjectsOfType<PlayerMarker>().First(m => m.isActiveAndEnabled && m.MarkerData == camp);
            InventoryMapPoi icon = marker.GetComponentInChildren<InventoryMapPoi>();
            Assert.True(icon.gameObject.activeSelf);
            Assert.NotNull(icon.GetComponent<InventoryMapPoiCampFire>());
        }

        [Fact]
        public void AFireOutOfHoursRefusesToBeUsedAndOnlyOffersRelighting()
        {
            Onboard();
            CampFire campFire = PlaceCamp();
            // A camp that was never lit has no hours, so both using it and spending an hour fail.
            Assert.False(campFire.Use());
            Assert.False(campFire.TryUseHours(1));

            var popup = OpenCampFire(campFire);
            Assert.False(popup.transform.Find("Rest").gameObject.activeSelf);
            Assert.True(popup.transform.Find("Relight").gameObject.activeSelf);
            // The popup shows Relight instead of Rest, but its button cannot be pressed here.
            Assert.False(popup.transform.Find("Relight").GetComponent<Button>().interactable);

            campFire.Relight();
            // A request for more hours than are left fails and spends none: 9 against 8 leaves 8.
            Assert.False(campFire.TryUseHours(9));
            Assert.Equal(8, campFire.HoursLeft);
        }

        [Fact]
        public void AFullGroupCannotRecruitTheHeroWaitingAtTheFire()
        {
            Onboard();
            var progression = GameManagers.GetManager<ProgressionManager>();
            // Two recruited castaways fill the group with the Knight, so the third, waiting at the
            // fire, is refused.
            progression.RecruitHero(CastAway(2, 8));
            progression.RecruitHero(CastAway(2, 6));
            Hero camper = CastAway(3, 7);
            CampFire campFire = PlaceCamp();

            var popup = OpenCampFire(campFire, camper);
            // The first entry in the camping list is the camper's, and its Recruit button is
            // hidden.
            Assert.False(popup.transform.Find("Camping").GetChild(0).Find("Recruit").gameObject.activeSelf);
            Assert.False(campFire.RecruitHero(camper));
            Assert.DoesNotContain(camper, Characters.Heroes);
            // A refused recruitment leaves no trace in the save.
            Assert.Empty(RunSaveData.ActiveSave.recruitedCampFires);
        }

        [Theory]
        [InlineData(false, false, "CampFireWithHero")]
        [InlineData(true, false, "CampFire")]
        [InlineData(true, true, "CampFireUsed")]
        public void TheCampFireIconShowsWaitingHeroesThenWhetherTheFireWasUsed(bool recruited, bool used, string sprite)
        {
            // A fresh save without Onboard: the icon reads only the recruited and used tile lists.
            RunSaveData.CreateSaveData();
            if (recruited)
            {
                RunSaveData.ActiveSave.recruitedCampFires.Add(CampTile);
            }
            if (used)
            {
                RunSaveData.ActiveSave.usedCampFires.Add(CampTile);
            }
            var icon = Object.Instantiate(Resources.Load<InventoryMapPoi>("Views/UI/MapPoiCampFire"));
            // The icon gets no scene object, only the camp's tile and prefab, so its sprite
            // depends on the save lists alone.
            icon.Setup(new MarkerData(new PoiContentReference(null, CampTile, Resources.Load<GameObject>("Views/Landmarks/Camp"))), false);
            FrameLoop.RunFrame();
            Assert.Equal(sprite, icon.GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void ADestroyedMapIconNoLongerFollowsTheMarks()
        {
            // A bare markers manager is enough: the icon's Marked child follows AddMarker and
            // RemoveMarker.
            var markers = new GameObject("Markers").AddComponent<PlayerMarkersManager>();
            var place = new MarkerData(new TypedCoordinates<TileCoordinates>(9, 8));
            var icon = Object.Instantiate(Resources.Load<InventoryMapPoi>("Views/UI/MapPoi"));
            icon.Setup(place);
            GameObject marked = icon.transform.Find("Marked").gameObject;
            markers.AddMarker(place);
            Assert.True(marked.activeSelf);
            markers.RemoveMarker(place);
            Assert.False(marked.activeSelf);

            Object.Destroy(icon.gameObject);
            // Object.Destroy takes effect at the end of the frame, so a frame runs before the
            // marker is added again.
            FrameLoop.RunFrame();
            markers.AddMarker(place);

            Assert.False(marked.activeSelf);
        }
    }
}
