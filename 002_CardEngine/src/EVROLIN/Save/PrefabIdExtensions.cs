using UnityEngine;

namespace EVROLIN.Save
{
    public static class PrefabIdExtensions
    {
        /// <summary>
        /// The id of the prefab the object is or came from; "" for an object made without one.
        /// </summary>
        public static string GetPrefabId(this Component component)
        {
            return component.TryGetComponent<PrefabId>(out var prefabId) ? prefabId.Id : "";
        }
    }
}
