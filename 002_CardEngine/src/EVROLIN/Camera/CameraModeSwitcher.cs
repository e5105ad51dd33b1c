using UnityEngine;

namespace EVROLIN.Camera
{
    /// <summary>
    /// Gives its object a camera mode of its own (e.g. the intro view on the main hero), pushed
    /// and removed on the camera manager.
    /// </summary>
    public class CameraModeSwitcher : MonoBehaviour
    {
        private CameraModeId cameraModeId;

        public void PushCameraMode()
        {
            cameraModeId = GameManagers.GetManager<CameraManager>().PushCameraMode();
        }

        public void RemoveCameraMode()
        {
            GameManagers.GetManager<CameraManager>().RemoveCameraMode(cameraModeId);
            cameraModeId.Clear();
        }
    }
}
