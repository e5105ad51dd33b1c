using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.WorldMap
{
    /// <summary>
    /// What the player knows about the island beyond the charted sectors.
    /// </summary>
    public class IntelsManager : MonoBehaviour
    {
        [SerializeField] private List<Intel> intels = new List<Intel>();

        public IReadOnlyList<Intel> Intels => intels;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }
    }
}
