using System.Collections.Generic;
using EVROLIN.Navigation;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// The map the battle grid and its props stand in (on the grid's object); props are added to
    /// it at run time. The island a run stands on: its seed, its landmarks and its sectors, over
    /// the grid's cells as tiles. The whole island is loaded at once.
    /// </summary>
    public class WorldMapComponent : MonoBehaviour
    {
        [SerializeField] private WorldMapSeed seed;
        [SerializeField] private int sectorSize = 4;
        [SerializeField] private HeightMap heightMap = new HeightMap();
        [SerializeField] private List<Sector> sectors = new List<Sector>();

        public WorldMapSeed Seed => seed;

        public HeightMap HeightMap => heightMap;

        public bool IsStreaming => false;

        private NavigationGridComponentBase Grid => GetComponent<NavigationGridComponentBase>();

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        /// <summary>
        /// Places an instance of the prefab, taken from the prefab pools if fromPool is set.
        /// </summary>
        public GameObject AddPrefabToWorldMap(GameObject prefab, Vector3 position, Quaternion rotation, bool fromPool)
        {
            var instance = fromPool ? GameManagers.GetManager<PrefabPools>().GetFromPool(prefab, true) : Instantiate(prefab);
            instance.transform.SetPositionAndRotation(position, rotation);
            instance.SetActive(true);
            if (instance.TryGetComponent<NavigationAnchorComponentBase>(out var anchor))
            {
                anchor.SetCurrentCell(GetComponent<NavigationGridComponentBase>().FindNodeFromPosition(position));
            }
            Debug.Log($"{prefab.name} is added on {anchor?.CurrentCell}");
            return instance;
        }
    
        public TypedCoordinates<TileCoordinates> ConvertToTileCoordinates(Vector3 position)
        {
            var node = Grid.FindNodeFromPosition(position);
            return node.IsValid() ? new TypedCoordinates<TileCoordinates>(node.ID.x, node.ID.y) : TypedCoordinates<TileCoordinates>.invalid;
        }

        public Vector3 ConvertToWorldPosition(TypedCoordinates<TileCoordinates> coordinates)
        {
            return Grid.GetNavigationNode(new GridNodeID(coordinates.x, coordinates.y)).GetPosition();
        }

        /// <summary>
        /// The sector holding the tile, or null outside the sectors.
        /// </summary>
        public Sector GetSector(TypedCoordinates<TileCoordinates> coordinates)
        {
            var sectorCoordinates = new TypedCoordinates<SectorCoordinates>(coordinates.x / sectorSize, coordinates.y / sectorSize);
            return coordinates.IsValid() ? sectors.Find(sector => sector.Coordinates == sectorCoordinates) : null;
        }

        public PoiContentReference BuildPoiContentReference(HeightMapCell cell, Component content)
        {
            return new PoiContentReference(this, cell.coordinates, content.gameObject);
        }
    }
}
