// Stand-in for UnityEngine's graphics components and assets (Camera, Renderer, ParticleSystem, Canvas, CanvasGroup, Sprite,
// textures): plain data holders; nothing is drawn.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect = 16f / 9f;

		/// <summary>The first live, enabled camera.</summary>
		public static Camera main => (Camera)FrameLoop.live.Find(c => c is Camera camera && camera.isActiveAndEnabled);
	}

	public class Renderer : Component
	{
		public Bounds bounds;
	}

	/// <summary>A particle effect with no particles: it is alive from Play to Stop.</summary>
	public class ParticleSystem : Component
	{
		private bool playing;

		public void Play() => playing = true;
		public void Stop() => playing = false;
		public bool IsAlive() => playing;

		public struct MinMaxCurve
		{
			public float constantMax;
		}

		public struct MainModule
		{
			public MinMaxCurve startDelay;
			public float duration;
		}

		public MainModule main => new MainModule { duration = 1f };

		public void Simulate(float t, bool withChildren, bool restart) { }
	}

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class Sprite : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}
	public class RenderTexture : Texture { }
}
