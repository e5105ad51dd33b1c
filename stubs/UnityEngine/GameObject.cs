// Stand-in for UnityEngine.GameObject: a named object holding components and a place in the transform tree.
// A GameObject under a template root (a loaded view, or a clone being built) is not live: it gets no messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isTemplate;
		internal bool active = true;

		public GameObject(string name) : this(name, typeof(Transform), false)
		{
			transform.Wake();
		}

		internal GameObject(string name, Type transformType, bool template)
		{
			this.name = name;
			isTemplate = template;
			Attach((Component)Activator.CreateInstance(transformType, true));
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);

		/// <summary>Whether messages are sent: no ancestor is a template and the object is not destroyed.</summary>
		internal bool IsLive
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTransform)
				{
					if (t.gameObject.isTemplate || t.gameObject.isDestroyed) return false;
				}
				return true;
			}
		}

		internal Component Attach(Component component)
		{
			component.owner = this;
			components.Add(component);
			return component;
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = IsLive && activeInHierarchy;
			active = value;
			HierarchyChanged(was);
		}

		/// <summary>Sends Awake/OnEnable or OnDisable when the object's live, active state changed from <paramref name="was"/>.</summary>
		internal void HierarchyChanged(bool was)
		{
			bool now = IsLive && activeInHierarchy;
			if (now && !was) Activate();
			else if (was && !now) Deactivate();
		}

		internal void Activate()
		{
			foreach (Component c in components.ToArray())
			{
				if (!c.isDestroyed && activeInHierarchy) c.Wake();
			}
			foreach (Transform child in transform.children.ToArray())
			{
				if (child.gameObject.active && activeInHierarchy) child.gameObject.Activate();
			}
		}

		internal void Deactivate()
		{
			foreach (Component c in components.ToArray()) c.Sleep();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Deactivate();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return UseTransform(type);
			var component = (Component)Activator.CreateInstance(type, true);
			Serializer.Construct(component);
			Attach(component);
			if (IsLive && activeInHierarchy) component.Wake();
			return component;
		}

		/// <summary>Puts a transform of the given type (RectTransform) in place of the current one, keeping its place in the tree.</summary>
		internal Transform UseTransform(Type type)
		{
			Transform old = transform;
			if (old.GetType() == type) return old;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.owner = this;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.parentTransform = old.parentTransform;
			old.parentTransform?.children.Insert(old.parentTransform.children.IndexOf(old), t);
			old.parentTransform?.children.Remove(old);
			t.children.AddRange(old.children);
			foreach (Transform child in t.children) child.parentTransform = t;
			components[0] = t;
			old.isDestroyed = true;
			if (old.awoken) t.Wake();
			return t;
		}

		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t) return t;
			}
			return default;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			List<T> found = Collect<T>(includeInactive, false, true);
			return found.Count > 0 ? found[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive, false, false).ToArray();

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
			{
				if (t.gameObject.activeInHierarchy && t.gameObject.TryGetComponent(out T found)) return found;
			}
			return default;
		}

		private List<T> Collect<T>(bool includeInactive, bool selfOnly, bool firstOnly)
		{
			var found = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(this, includeInactive, selfOnly, firstOnly, found);
			return found;
		}

		private static bool Collect<T>(GameObject go, bool includeInactive, bool selfOnly, bool firstOnly, List<T> found)
		{
			if (!includeInactive && !go.active) return false;
			foreach (Component c in go.components)
			{
				if (c is T t)
				{
					found.Add(t);
					if (firstOnly) return true;
				}
			}
			if (selfOnly) return false;
			foreach (Transform child in go.transform.children)
			{
				if (Collect(child.gameObject, includeInactive, false, firstOnly, found)) return true;
			}
			return false;
		}
	}
}
