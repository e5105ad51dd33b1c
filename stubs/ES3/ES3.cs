// Stand-in for Easy Save 3 (ES3): saves and loads values by key in one JSON file in the program's folder
// (SaveFile.es3, as ES3's default file). Like ES3 it writes public and [SerializeField] fields, not properties,
// and skips [NonSerialized] ones; a dictionary with keys other than strings is written as a list of pairs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES3
{
	public static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

	private static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
	{
		ContractResolver = new FieldsResolver(),
	});

	public static void Save<T>(string key, T value)
	{
		JObject file = ReadFile();
		file[key] = JToken.FromObject(value, serializer);
		File.WriteAllText(FilePath, file.ToString());
	}

	public static T Load<T>(string key)
	{
		JToken token = ReadFile()[key] ?? throw new KeyNotFoundException("ES3: no key " + key + " in " + FilePath);
		return token.ToObject<T>(serializer);
	}

	public static bool KeyExists(string key) => ReadFile()[key] != null;

	public static void DeleteKey(string key)
	{
		JObject file = ReadFile();
		if (file.Remove(key)) File.WriteAllText(FilePath, file.ToString());
	}

	private static JObject ReadFile() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

	private class FieldsResolver : DefaultContractResolver
	{
		protected override JsonContract CreateContract(Type type)
		{
			Type dictionary = type.GetInterfaces().Append(type).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>));
			if (dictionary != null && dictionary.GetGenericArguments()[0] != typeof(string)) return CreateArrayContract(type);
			return base.CreateContract(type);
		}

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			var fields = new List<MemberInfo>();
			for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
			{
				fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
			}
			return fields;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = property.Writable = true;
			return property;
		}
	}
}
