using UnityEngine;

namespace SL.Inventory
{
    /// <summary>
    /// A kind of item the group carries in its backpack, such as firewood.
    /// </summary>
    public class ItemDescriptor : ScriptableObject
    {
    }
}
