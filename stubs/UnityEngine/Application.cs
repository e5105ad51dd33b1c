// Stand-in for UnityEngine.Application: the program always runs as the built player.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying = true;
		public static string persistentDataPath => System.AppContext.BaseDirectory;
		/// <summary>Shipped with the game's data, under Resources/StreamingAssets.</summary>
		public static string streamingAssetsPath => System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "StreamingAssets");
		public static event Events.UnityAction onBeforeRender;

		internal static void BeforeRender() => onBeforeRender?.Invoke();

		internal static void ClearBeforeRender() => onBeforeRender = null;
	}
}
