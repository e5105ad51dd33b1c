using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// Places an object in the world map: the sector it stands in.
    /// </summary>
    public class Locus : MonoBehaviour
    {
        public Sector GetActualSector()
        {
            var worldMap = GameManagers.WorldMap.GetComponent<WorldMapComponent>();
            return worldMap.GetSector(worldMap.ConvertToTileCoordinates(transform.position));
        }
    }
}
