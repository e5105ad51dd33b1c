// Stand-in for Unity's prefab loading: a view is a GameObject tree described in JSON, loaded as an inactive template that
// only Instantiate brings to life (its components get no Awake). The format, every key optional:
//   { "name": "Model", "active": true,
//     "components": [ { "$type": "EVROLIN.Hero", "field": value, ... },
//                     { "$type": "UnityEngine.Transform", "localPosition": { "x": 0, "y": 1, "z": 0 } } ],
//     "children": [ { "name": "...", ... } ] }
// A Transform or RectTransform entry fills (or replaces) the object's transform; "m_Enabled": false disables a behaviour.
// The root is named after the file.
// In a field that holds an object, a string starting with '#' is a path inside the same view: "#" is the root,
// "#Model/Weapon" a descendant by names; the field's type picks the GameObject or its component of that type, and a
// ":Type" suffix picks a component by class name ("#Model:LifeComponent" or "#:EVROLIN.Hero"). Other strings are
// Resources paths of other assets.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static partial class Serializer
	{
		internal static GameObject LoadView(JObject json, Action<Object> register)
		{
			var fill = new List<(Component, JObject)>();
			GameObject root = Build(json, fill);
			root.isTemplate = true;
			register(root);
			Func<string, Type, Object> resolve = (path, type) => path.StartsWith("#") ? FindInView(root, path.Substring(1), type) : Resources.Load(path, type);
			foreach ((Component component, JObject data) in fill) Populate(component, data, resolve);
			return root;
		}

		private static GameObject Build(JObject json, List<(Component, JObject)> fill)
		{
			var go = new GameObject((string)json["name"] ?? "", typeof(Transform), false) { active = (bool?)json["active"] ?? true };
			foreach (JObject data in json["components"] ?? new JArray())
			{
				Type type = FindType((string)data["$type"]);
				Component component = typeof(Transform).IsAssignableFrom(type) ? go.UseTransform(type) : go.Attach((Component)Activator.CreateInstance(type, true));
				fill.Add((component, data));
			}
			foreach (JObject child in json["children"] ?? new JArray()) Build(child, fill).transform.Attach(go.transform);
			return go;
		}

		private static Object FindInView(GameObject root, string path, Type type)
		{
			int colon = path.IndexOf(':');
			string objectPath = colon < 0 ? path : path.Substring(0, colon);
			Transform t = objectPath.Length == 0 ? root.transform : root.transform.Find(objectPath);
			if (t == null)
			{
				Debug.LogError("View " + root.name + ": nothing at #" + path);
				return null;
			}
			Object found = colon < 0
				? type.IsAssignableFrom(typeof(GameObject)) ? t.gameObject : t.gameObject.GetComponent(type)
				: t.gameObject.components.Find(c => c.GetType().Name == path.Substring(colon + 1) || c.GetType().FullName == path.Substring(colon + 1));
			return type.IsInstanceOfType(found) ? found : null;
		}
	}
}
