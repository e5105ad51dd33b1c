using System;
using System.Collections.Generic;
using CardEngine;
using EVROLIN.Progression;
using EVROLIN.WorldMap;
using UnityEngine;

namespace EVROLIN.Save
{
    /// <summary>
    /// The save of a run: the island's seed, the heroes of the group with their decks and
    /// weapons, the progression, the cleared sectors and the time played. Written by AutoSave
    /// after a won battle; an autosave run is wiped by a lost one.
    /// </summary>
    [Serializable]
    public class RunSaveData : SaveDataSingleton<RunSaveData>
    {
        [Serializable]
        public class CardData
        {
            public string cardDescriptor;
            public CardInstanceType cardInstanceType;
            public int upgradeLevel;
        }

        [Serializable]
        public class HeroData
        {
            public string heroPrefabGuid;
            public Hero.HeroType heroType;
            public Vector3 position;
            public Quaternion rotation;
            public DeckID deckId;
            public List<CardData> deck = new List<CardData>();
            public AttributesSaveData attributesSaveData = new AttributesSaveData();
            public HeroWeapon.SaveData leftHandWeapon;
            public HeroWeapon.SaveData rightHandWeapon;

            /// <summary>
            /// The hero in the scene that this data is written from.
            /// </summary>
            [NonSerialized] public GameObject heroObject;
        }

        public WorldMapSeed seed;
        public bool autoSave = true;
        public float runDuration;
        public int numberOfDaysSpentOnTheIsland;
        public int numberOfBattleWon;
        public int numberOfBattleWonToday;
        public int numberOfWanderingHeroesSpawned;
        public ProgressionManager.SaveData progressionManagerData = new ProgressionManager.SaveData();
        public List<TypedCoordinates<SectorCoordinates>> clearedSectors = new List<TypedCoordinates<SectorCoordinates>>();
        [SerializeField] private List<HeroData> heroes = new List<HeroData>();

        public int HeroDataCount => heroes.Count;

        public IEnumerable<HeroData> EnumerateHeroData() => heroes;

        public void AddHero(GameObject hero)
        {
            heroes.Add(new HeroData { heroPrefabGuid = hero.GetComponent<Hero>().GetPrefabId(), heroObject = hero });
        }

        public void RemoveHero(GameObject hero)
        {
            heroes.RemoveAll(heroData => heroData.heroObject == hero);
        }

        /// <summary>
        /// The heroes and the progression manager write their state into the save.
        /// </summary>
        protected override void OnBeforeSave()
        {
            foreach (var heroData in heroes)
            {
                if (heroData.heroObject != null)
                {
                    heroData.heroObject.GetComponent<Hero>().WriteToSaveData(heroData);
                }
            }
            GameManagers.TryGetManager<ProgressionManager>()?.WriteToSaveData(progressionManagerData);
        }
    }
}
