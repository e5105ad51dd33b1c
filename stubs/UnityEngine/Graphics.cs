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

		/// <summary>Where a point falls on the screen in pixels, with its depth in z (a pinhole projection).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float focal = Screen.height * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return p.z == 0f ? new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f)
				: new Vector3(Screen.width * 0.5f + p.x * focal / p.z, Screen.height * 0.5f + p.y * focal / p.z, p.z);
		}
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

	public static class RectTransformUtility
	{
		/// <summary>The screen point relative to the rectangle's position (an overlay canvas, in pixels).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = screenPoint - (Vector2)rect.position;
			return true;
		}
	}

	public class Sprite : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}
	public class RenderTexture : Texture { }
}
