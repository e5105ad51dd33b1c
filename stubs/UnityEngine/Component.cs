// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts of a GameObject, and the script messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) found by reflection and sent as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;
		internal bool started;
		internal bool enabledSent;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;

		public override string name
		{
			get => owner.name;
			set => owner.name = value;
		}

		public T GetComponent<T>() => owner.GetComponent<T>();
		public Component GetComponent(Type type) => owner.GetComponent(type);
		public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
		public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

		/// <summary>The object became live and active: Awake once, then OnEnable if enabled.</summary>
		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				FrameLoop.live.Add(this);
				Messages.Send(this, "Awake");
			}
			if (!isDestroyed && this is Behaviour b && b.enabled && !enabledSent && owner.activeInHierarchy)
			{
				enabledSent = true;
				Messages.Send(this, "OnEnable");
			}
		}

		/// <summary>The object left the live, active state: OnDisable, and its coroutines stop.</summary>
		internal void Sleep()
		{
			if (enabledSent)
			{
				enabledSent = false;
				Messages.Send(this, "OnDisable");
			}
			FrameLoop.StopCoroutines(this, null);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!awoken || isDestroyed || !owner.activeInHierarchy) return;
				if (value) Wake();
				else if (enabledSent)
				{
					enabledSent = false;
					Messages.Send(this, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled => enabledSent;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.IsLive || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine);
			FrameLoop.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		/// <summary>Whether Start has been sent.</summary>
		public bool didStart => started;
	}

	/// <summary>Finds script messages by name (private or public, declared on the class or a base class) and sends them.</summary>
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo> found = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string message)
		{
			if (found.TryGetValue((type, message), out MethodInfo method)) return method;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && method == null; t = t.BaseType)
			{
				method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			}
			return found[(type, message)] = method;
		}

		internal static void Send(Component target, string message)
		{
			MethodInfo method = Find(target.GetType(), message);
			if (method == null) return;
			try
			{
				object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
				if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
		}
	}
}
