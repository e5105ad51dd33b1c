using UnityEngine;
using UnityEngine.SceneManagement;

namespace EVROLIN
{
    /// <summary>
    /// Changes scene behind a fade of the given color; nothing is drawn here, so the scene is
    /// loaded at once.
    /// </summary>
    public static class Transition
    {
        public static void LoadLevel(string sceneName, float fadeDuration, Color fadeColor)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
