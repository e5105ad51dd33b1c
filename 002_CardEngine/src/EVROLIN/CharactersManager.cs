using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// The heroes of the player's group.
    /// </summary>
    public class CharactersManager : MonoBehaviour
    {
        private readonly List<Hero> heroes = new List<Hero>();

        public IReadOnlyList<Hero> Heroes => heroes;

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
    }
}
