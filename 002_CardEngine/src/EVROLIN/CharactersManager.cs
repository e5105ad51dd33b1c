using System.Collections.Generic;
using EVROLIN.Navigation;
using EVROLIN.Progression;
using EVROLIN.Save;
using EVROLIN.WorldMap;
using UnityEngine;
using UnityEngine.Events;

namespace EVROLIN
{
    /// <summary>
    /// The heroes of the player's group.
    /// </summary>
    public class CharactersManager : MonoBehaviour
    {
        private readonly List<Hero> heroes = new List<Hero>();
        private Hero currentSelection;
        private bool freeRoamMoveBlocked;

        public IReadOnlyList<Hero> Heroes => heroes;

        /// <summary>
        /// The hero the player has selected to act in the world, or null.
        /// </summary>
        public Hero CurrentSelection => currentSelection;

        public bool IsFreeRoamMoveBlocked => freeRoamMoveBlocked;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public void RegisterCharacter(Hero hero)
        {
            if (!heroes.Contains(hero))
            {
                heroes.Add(hero);
            }
        }

        public void UnRegisterCharacter(Hero hero)
        {
            heroes.Remove(hero);
        }
    
        public Hero GetMainHero() => heroes.Find(hero => hero.GetHeroType() == Hero.HeroType.Main);

        public int GetGroupSize() => heroes.Count;

        public void SetCurrentSelection(Hero hero)
        {
            currentSelection = hero;
        }

        public void BlockFreeRoamMove(bool block)
        {
            freeRoamMoveBlocked = block;
        }

        /// <summary>
        /// Raised when the main hero stops on its way to a marked place: arrived or cancelled.
        /// </summary>
        public UnityEvent onLongDistanceMoveStopped = new UnityEvent();

        private MarkerData longDistanceDestination;

        public bool IsLongDistanceDestination(MarkerData markerData) => longDistanceDestination != null && longDistanceDestination == markerData;

        /// <summary>
        /// The main hero walks to the marked place.
        /// </summary>
        public void RequestLongDistanceMove(MarkerData destination)
        {
            var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
            var grid = worldMap.GetComponent<NavigationGridComponentBase>();
            NavigationNode node = grid.FindNodeFromPosition(worldMap.ConvertToWorldSpacePosition(destination.coordinates));
            longDistanceDestination = destination;
            if (GetMainHero().MoveTo(node, null, gao => StopLongDistanceMove(), false) == 0)
            {
                StopLongDistanceMove();
            }
        }

        /// <summary>
        /// The main hero stops on the cell it stands on.
        /// </summary>
        public void CancelLongDistanceMove()
        {
            Hero mainHero = GetMainHero();
            mainHero.MoveTo(mainHero.NavigationAnchor.CurrentCell, null, null, false);
        }

        private void StopLongDistanceMove()
        {
            longDistanceDestination = null;
            onLongDistanceMoveStopped.Invoke();
        }

        /// <summary>
        /// The hero made from the prefab with this id, or null.
        /// </summary>
        public Character FindCharacterFromOriginalPrefab(string prefabId)
        {
            return heroes.Find(hero => hero.GetPrefabId() == prefabId);
        }
    }
}
