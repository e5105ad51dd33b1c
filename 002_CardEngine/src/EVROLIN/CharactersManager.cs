using System.Collections.Generic;
using EVROLIN.Save;
using UnityEngine;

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
        /// The hero made from the prefab with this id, or null.
        /// </summary>
        public Character FindCharacterFromOriginalPrefab(string prefabId)
        {
            return heroes.Find(hero => hero.GetPrefabId() == prefabId);
        }
    }
}
