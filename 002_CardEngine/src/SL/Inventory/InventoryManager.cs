using System.Collections.Generic;
using CardEngine;
using EVROLIN;
using UnityEngine;

namespace SL.Inventory
{
    /// <summary>
    /// What the group carries besides the heroes' hands and decks: weapons, and cards kept as
    /// items.
    /// </summary>
    public class InventoryManager : MonoBehaviour
    {
        private readonly List<HeroWeapon> weapons = new List<HeroWeapon>();
        private readonly List<CardInstance> itemCards = new List<CardInstance>();

        public IReadOnlyList<HeroWeapon> Weapons => weapons;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public void AddWeapon(HeroWeapon weapon)
        {
            weapons.Add(weapon);
        }

        public void RemoveWeapon(HeroWeapon weapon)
        {
            weapons.Remove(weapon);
        }

        /// <summary>
        /// Empties the inventory; its weapons are destroyed.
        /// </summary>
        public void ClearInventory()
        {
            foreach (var weapon in weapons)
            {
                Destroy(weapon.gameObject);
            }
            weapons.Clear();
            itemCards.Clear();
        }

        public CardInstance FindMatchingItemCardForUpgrade(CardInstance cardInstance)
        {
            return itemCards.Find(itemCard => DecksManager.IsMatchingForUpgrade(itemCard, cardInstance));
        }
    }
}
