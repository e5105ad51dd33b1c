// Stand-in for UnityEngine.Application: the program always runs as the built player.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying = true;
		public static bool isEditor => false;
		public static string persistentDataPath => System.AppContext.BaseDirectory;
		public static string dataPath => System.AppContext.BaseDirectory;
		public static int targetFrameRate = 60;
		public static void Quit() { }
	}
}
