using UnityEngine;

namespace EVROLIN.Camera
{
    /// <summary>
    /// The rig of the camera over the island: it stands on the main hero and follows it; its
    /// camera looks down at it from above.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Camera cameraComponent;

        private bool moving;

        public UnityEngine.Camera Camera => cameraComponent;

        public bool IsMoving() => moving;

        private void LateUpdate()
        {
            Hero mainHero = GameManagers.GetManager<CharactersManager>().GetMainHero();
            Vector3 position = mainHero != null ? mainHero.transform.position : transform.position;
            moving = position != transform.position;
            transform.position = position;
        }
    }
}
