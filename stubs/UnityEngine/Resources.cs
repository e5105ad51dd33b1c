// Stand-in for UnityEngine.Resources: assets are JSON files under Resources/ next to the program
// (shipped from 002_CardEngine/Resources), read once and kept, as Unity keeps a loaded asset.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (!loaded.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(Root, path + ".json");
				if (!File.Exists(file)) return null;
				JObject json = JObject.Parse(File.ReadAllText(file));
				asset = Serializer.LoadAsset(path, json, type, a => loaded[path] = a);
			}
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
