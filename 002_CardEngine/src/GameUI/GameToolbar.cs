using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// The bar of buttons over the world map (inventory, map, settings).
    /// </summary>
    public class GameToolbar : MonoBehaviour
    {
    }
}
