using UnityEngine;

namespace EVROLIN.Save
{
    /// <summary>
    /// The id a prefab is saved under; its instances carry it too, so a save can name the
    /// prefab an object came from and SaveManager can find it again.
    /// </summary>
    public class PrefabId : MonoBehaviour
    {
        [SerializeField] private string id;

        public string Id => id;
    }
}
