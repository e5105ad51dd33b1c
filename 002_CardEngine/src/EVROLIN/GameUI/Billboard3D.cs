/*
 * Turns the object each frame to look along the direction from the main camera to the object;
 * pseudoBillboard zeroes the vertical part so the object only turns about its vertical axis and
 * stays upright. The camera is looked up once in Awake.
 */
namespace EVROLIN.GameUI {
    using UnityEngine;

    public class Billboard3D : MonoBehaviour {
        private Camera mainCamera;
        [SerializeField]
        private bool pseudoBillboard;

        private void Awake() {
            mainCamera = Camera.main;
        }

        void LateUpdate() {
            Vector3 dir = (transform.position - mainCamera.transform.position);
            if (pseudoBillboard) {
                dir.y = 0;
            }
            transform.rotation = Quaternion.LookRotation(dir);
        }
    }
}
