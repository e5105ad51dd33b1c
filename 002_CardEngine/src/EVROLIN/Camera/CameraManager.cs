using System.Collections.Generic;
using UnityEngine;

namespace EVROLIN.Camera
{
    /// <summary>
    /// The stack of camera modes; the top one drives the camera. No camera renders here: the
    /// stack is kept as the game sets it.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        private readonly List<CameraModeId> modes = new List<CameraModeId>();
        private CameraModeId defaultMode;

        private void Awake()
        {
            GameManagers.RegisterManager(this);
        }

        private void OnDestroy()
        {
            GameManagers.UnregisterManager(this);
        }

        public CameraModeId PushCameraMode()
        {
            var id = CameraModeId.Generate();
            modes.Add(id);
            return id;
        }

        public void RemoveCameraMode(CameraModeId id)
        {
            modes.Remove(id);
        }

        /// <summary>
        /// Pushes the default mode (following the group) unless it is already on the stack.
        /// </summary>
        public bool TryPushDefaultCameraMode()
        {
            if (!defaultMode.IsEmpty && modes.Contains(defaultMode))
            {
                return false;
            }
            defaultMode = PushCameraMode();
            return true;
        }
    }
}
