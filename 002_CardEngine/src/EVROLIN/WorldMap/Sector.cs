using System;
using System.Collections.Generic;
using EVROLIN.Save;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// A square of tiles of the island. Charted sectors are known from the start; a sector is
    /// cleared once its battle is won, which the run's save keeps.
    /// </summary>
    [Serializable]
    public class Sector
    {
        [SerializeField] private TypedCoordinates<SectorCoordinates> coordinates;
        [SerializeField] private bool charted;

        /// <summary>
        /// The heroes out of the group waiting in the sector: cast-aways, and wanderers until recruited.
        /// </summary>
        [NonSerialized] private readonly List<Hero> waitingHeroes = new List<Hero>();

        public TypedCoordinates<SectorCoordinates> Coordinates => coordinates;

        public bool IsCharted() => charted;

        public bool IsCleared() => RunSaveData.ActiveSave != null && RunSaveData.ActiveSave.clearedSectors.Contains(coordinates);

        public void SetCleared(bool cleared)
        {
            var clearedSectors = RunSaveData.ActiveSave.clearedSectors;
            clearedSectors.Remove(coordinates);
            if (cleared)
            {
                clearedSectors.Add(coordinates);
            }
        }

        public void AddToCastAwayHeroes(Hero hero)
        {
            if (!waitingHeroes.Contains(hero))
            {
                waitingHeroes.Add(hero);
            }
        }

        public void RemoveFromCastAwayHeroes(Hero hero)
        {
            waitingHeroes.Remove(hero);
        }

        public void RecruitWanderingHero(Hero hero)
        {
            waitingHeroes.Remove(hero);
        }
    }
}
