// Stand-in for UnityEngine.SceneManagement: there are no scene files. Loading a scene ends the current one (every live
// object is destroyed at the end of the frame, as Unity unloads a scene) and makes the named scene the active one; the
// host builds what that scene holds.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		private static Scene activeScene;

		public static Scene GetActiveScene() => activeScene;

		public static void LoadScene(string sceneName)
		{
			foreach (Component component in FrameLoop.live)
			{
				Transform root = component.transform;
				while (root.parentTransform != null) root = root.parentTransform;
				Object.Destroy(root.gameObject);
			}
			activeScene = new Scene { name = sceneName };
			Debug.Log("Loading scene " + sceneName);
		}
	}
}
