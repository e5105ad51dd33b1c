using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// Marks a plant standing on a cell (its anchor gives the cell the Vegetation flag).
    /// </summary>
    public class VegetationComponent : MonoBehaviour
    {
    }
}
