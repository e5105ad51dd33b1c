// Stand-in for Unity's player loop and UnityEngine.Time: FrameLoop is not a Unity API but the engine's part, run on demand.
//   FrameLoop.Boot()                            the player's boot: runs every [RuntimeInitializeOnLoadMethod] static
//                                               method of the loaded assemblies, before the scene is built.
//   FrameLoop.RunFrame()                        one frame: Time advances by FrameLoop.DeltaTime (1/60 s by default);
//                                               Start for behaviours not started yet; Update; coroutines; UniTask waits
//                                               that are due; LateUpdate; Application.onBeforeRender; OnGUI (recorded in
//                                               GUIRecord); then the objects given to Destroy are destroyed.
//   FrameLoop.RunFrames(count)                  that many frames.
//   FrameLoop.RunUntil(condition, maxFrames)    frames until the condition holds (checked before each frame and at the
//                                               end); returns whether it held.
//   FrameLoop.Reset()                           destroys every live object (OnDisable/OnDestroy sent) and forgets
//                                               coroutines, waits, pending destroys, time, the onBeforeRender hooks and
//                                               the GUI record; loaded assets stay loaded.
// Everything runs on the calling thread, as in Unity (tests that use it must not run in parallel); an exception in a
// message is logged and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class FrameLoop
	{
		public static float DeltaTime = 1f / 60f;

		internal static readonly List<Component> live = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Func<bool>> waits = new List<Func<bool>>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		private static double clock;

		public static void Boot()
		{
			string stubs = typeof(FrameLoop).Assembly.GetName().Name;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == stubs)))
			{
				foreach (Type type in assembly.GetTypes())
				{
					foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
					{
						method.Invoke(null, null);
					}
				}
			}
		}

		public static void RunFrame()
		{
			Time.frameCount++;
			Time.deltaTime = DeltaTime;
			clock += DeltaTime;
			Time.time = (float)clock;
			for (bool any = true; any;)
			{
				any = false;
				foreach (Component c in live.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.started && mb.enabledSent && !mb.isDestroyed)
					{
						mb.started = any = true;
						Messages.Send(mb, "Start");
					}
				}
			}
			Send("Update");
			foreach (Coroutine co in coroutines.ToArray()) co.Step();
			foreach (Func<bool> wait in waits.ToArray())
			{
				if (wait()) waits.Remove(wait);
			}
			Send("LateUpdate");
			Application.BeforeRender();
			GUIRecord.BeginPass();
			Send("OnGUI");
			while (toDestroy.Count > 0)
			{
				Object o = toDestroy[0];
				toDestroy.RemoveAt(0);
				Object.DestroyNow(o);
			}
			live.RemoveAll(c => c.isDestroyed);
			coroutines.RemoveAll(c => c.done);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !condition(); i++) RunFrame();
			return condition();
		}

		public static void Reset()
		{
			foreach (Component c in live.ToArray())
			{
				if (c.isDestroyed) continue;
				Transform root = c.transform;
				while (root.parentTransform != null) root = root.parentTransform;
				Object.DestroyNow(root.gameObject);
			}
			live.Clear();
			coroutines.Clear();
			waits.Clear();
			toDestroy.Clear();
			Application.ClearBeforeRender();
			GUIRecord.Reset();
			clock = 0;
			Time.time = 0f;
			Time.frameCount = 0;
			Time.deltaTime = DeltaTime;
		}

		private static void Send(string message)
		{
			foreach (Component c in live.ToArray())
			{
				if (c is MonoBehaviour mb && mb.started && mb.enabledSent && !mb.isDestroyed) Messages.Send(mb, message);
			}
		}

		/// <summary>Stops the coroutines of a behaviour: all of them, or the one started from <paramref name="routine"/>.</summary>
		internal static void StopCoroutines(Component owner, System.Collections.IEnumerator routine)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)owner && (routine == null || co.routine == routine)) co.done = true;
			}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = FrameLoop.DeltaTime;
		public static int frameCount { get; internal set; }
	}
}
