/*
 * Hands out numbered preview handles, each owning a placeholder texture in the dictionary until it
 * is released; ids start at 1 and only grow.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN
{
    /// <summary>
    /// Renders prefabs into textures for the interface. Nothing is rendered here: each preview is a
    /// blank placeholder texture, held until released.
    /// </summary>
    public class PrefabPreviewManager : MonoBehaviour
    {
        /// <summary>
        /// The default value, with id 0, is the unset handle; RequestPreview numbers from 1, so no
        /// handle it returns reads as unset.
        /// </summary>
        public struct PreviewId
        {
            public int id;

            public bool IsSet() => id != 0;
        }

        private readonly Dictionary<int, RenderTexture> previews = new Dictionary<int, RenderTexture>();
        private int lastId;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public PreviewId RequestPreview(GameObject prefab, bool enableShadows, float fieldOfView, int resolution)
        {
            lastId++;
            previews.Add(lastId, new RenderTexture());
            return new PreviewId { id = lastId };
        }

        public RenderTexture GetPreviewTexture(PreviewId previewId)
        {
            // A released or unset handle gives null instead of throwing.
            return previews.TryGetValue(previewId.id, out RenderTexture texture) ? texture : null;
        }

        public void ReleasePreview(PreviewId previewId)
        {
            // Removing an unknown or already released id does nothing.
            previews.Remove(previewId.id);
        }
    }
}
