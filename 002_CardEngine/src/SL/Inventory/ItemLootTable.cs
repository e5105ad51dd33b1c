using UnityEngine;

namespace SL.Inventory
{
    /// <summary>
    /// The items a battle may give as loot.
    /// </summary>
    public class ItemLootTable : ScriptableObject
    {
    }
}
