// Stand-in for UnityEngine.Object's Instantiate and Destroy. A clone gets the serialized fields of the original, copied as
// Unity copies them: references to objects inside the cloned tree point at the clones, other object references are kept,
// plain serializable data (lists, arrays, [Serializable] classes and structs) is copied, the rest keeps its initializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial class Object
	{
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);

		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

		/// <summary>Destroys the object at the end of the frame (of the next frame run when called between frames).</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null && !FrameLoop.toDestroy.Contains(obj)) FrameLoop.toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
			if (obj is GameObject go)
			{
				if (go.IsLive && go.activeInHierarchy) go.Deactivate();
				SendDestroy(go);
				go.transform.Attach(null);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				c.Sleep();
				if (c.awoken) Messages.Send(c, "OnDestroy");
				c.owner.components.Remove(c);
				c.isDestroyed = true;
			}
			else
			{
				obj.isDestroyed = true;
			}
		}

		private static void SendDestroy(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken) Messages.Send(c, "OnDestroy");
			}
			foreach (Transform child in go.transform.children.ToArray()) SendDestroy(child.gameObject);
			foreach (Component c in go.components) c.isDestroyed = true;
			go.isDestroyed = true;
		}

		private static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				(copy as ScriptableObject)?.SendLoaded();
				return copy;
			}
			GameObject clone = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
			}
			clone.name = source.name + "(Clone)";
			clone.transform.Attach(parent);
			if (placed) clone.transform.SetPositionAndRotation(position, rotation);
			else if (parent == null) clone.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
			clone.isTemplate = false;
			clone.HierarchyChanged(false);
			return map[original];
		}

		/// <summary>Builds the GameObjects and components of the clone, not live yet (the root is a template until placed).</summary>
		private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform.GetType(), true) { active = source.active };
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform)) map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject copy = CloneTree(child.gameObject, map);
				copy.isTemplate = false;
				copy.transform.Attach(go.transform);
			}
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			(source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (FieldInfo f in Serializer.SerializedFields(source.GetType()))
			{
				if (IsSerialized(f.FieldType) || f.IsDefined(typeof(SerializeReference))) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object clone) ? clone : o;
				case string _:
					return value;
				case Array a:
					Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
					return array;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) copy.Add(CopyValue(item, map, depth));
					return copy;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum) return value;
			if (depth >= 10) return null;
			object result = type.IsValueType ? value
				: type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, result, map, depth + 1);
			return result;
		}

		/// <summary>Whether Unity's serializer keeps a field of this type (System collections other than List are not kept).</summary>
		private static bool IsSerialized(Type t)
		{
			if (t.IsArray) return IsSerialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerialized(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}
	}
}
