/*
 * Fills the backpack popup from the InventoryManager registered with GameManagers: one text line
 * per item stack, then one per weapon, each cloned from the template under the content transform.
 * Open adds lines and removes none, so each call appends a full list.
 */
using System.Collections.Generic;
using EVROLIN;
using EVROLIN.GPE;
using SL.Inventory;
using TMPro;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The group's backpack opened at a campfire: the items with their quantities, and the weapons.
    /// </summary>
    public class CampFireBackpackPopup : PopupWithParameters<CampFireBackpackPopup.Parameters>
    {
        public class Parameters : PopupParameters
        {
            public CampFire campFire;
        }

        [SerializeField]
        private TextMeshProUGUI lineTemplate;
        [SerializeField]
        private Transform content;

        public override void Open(GameObject parent, Parameters popupParameters)
        {
            var inventoryManager = GameManagers.GetManager<InventoryManager>();
            foreach (KeyValuePair<ItemDescriptor, int> item in inventoryManager.Items)
            {
                // Each line is an item's name and how many the group holds; an item named Rope
                // with a count of 3 shows "Rope x3".
                Instantiate(lineTemplate, content).text = $"{item.Key.name} x{item.Value}";
            }
            foreach (HeroWeapon weapon in inventoryManager.Weapons)
            {
                Instantiate(lineTemplate, content).text = weapon.weaponName.GetLocalizedString();
            }
        }
    }
}
