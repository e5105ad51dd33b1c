/*
 * Moves the camera on this object so that a target's combined renderer bounds fill the view.
 * OnEnable builds the bounds and works out a distance that fits the target's height and, unless
 * the flag says otherwise, its width. It then places the camera that far back along its own
 * forward axis and aims it at the bounds center.
 */
using Sirenix.OdinInspector;
using UnityEngine;

internal class CameraAutoFramingComponent : MonoBehaviour
{
    [SerializeField] private GameObject gameObjectToFrame;
    [SerializeField] private bool ignoreCharacterWidth;

    private void OnEnable()
    {
        if (gameObjectToFrame && TryGetComponent(out Camera camera))
        {
            FrameGameObject(camera, gameObjectToFrame);
        }
    }

    private void UpdateFraming()
    {
        if (gameObjectToFrame && TryGetComponent(out Camera camera))
        {
            FrameGameObject(camera, gameObjectToFrame);
        }
    }

    private void FrameGameObject(Camera camera, GameObject gao)
    {
        var bounds = ComputeGaoBoundingBox(gao);
        var width = bounds.size.x;
        // Height is twice the gap from the target's pivot up to the bounds center. For example, a
        // pivot at y 0 and a center at y 1 give 2. That matches the full bounds height when the
        // pivot sits at the bottom of the bounds.
        var height = (bounds.center.y - gao.transform.position.y) * 2.0f;
        // This is the distance at which half the height fills half the vertical field of view.
        // With 60 degrees and a height of 2 it is 1 / tan 30°, about 1.73.
        var yZoom = height * 0.5f / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        // The larger of the two distances wins, so both dimensions stay in view. The width fit
        // divides by aspect because the horizontal half-extent is tan(half vertical FOV) times
        // aspect.
        var distance = Mathf.Max(
            // Fit width if we consider width
            ignoreCharacterWidth
                ? yZoom
                : width * 0.5f / (Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * camera.aspect),
            // Fit height
            yZoom
        );
        var center = bounds.center;
        var aspectRatio = width / height;
        // A wide target leaves spare visible height. Raising the center by half of it pushes the
        // target toward the bottom of the frame.
        if (aspectRatio > 1f)
        {
            var diff = (2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) - height) * 0.5f;
            center += Vector3.up * diff;
        }

        var cameraDirection = camera.transform.TransformVector(Vector3.back * distance);
        camera.transform.position = center + cameraDirection;
        camera.transform.LookAt(center);
    }

    private static Bounds ComputeGaoBoundingBox(GameObject gao)
    {
        var bounds = new Bounds();
        var renderers = gao.GetComponentsInChildren<Renderer>();
        if (renderers == null || renderers.Length == 0)
        {
            return bounds;
        }

        // Starting from the first renderer rather than a default Bounds keeps the world origin out
        // of the union; with no renderers the result is a zero-size box at the origin.
        bounds = renderers[0].bounds;
        for (var i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }

        return bounds;
    }
}
