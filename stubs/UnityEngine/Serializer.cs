// Stand-in for Unity's serializer: fills objects from the JSON data the way Unity fills them from assets.
// Public and [SerializeField] fields are read by name; "$type" names the class of a [SerializeReference]
// value or of an asset; a string where an Object is expected is the path of another asset, or of an
// object inside the same view. Strings and lists are never null, [Serializable] class fields are built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static partial class Serializer
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();

		internal static Object LoadAsset(string path, JObject json, Type requested, Action<Object> register)
		{
			Type type = json["$type"] != null ? FindType((string)json["$type"]) : requested;
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject view = LoadView(json, register);
				view.name = System.IO.Path.GetFileName(path);
				return view;
			}
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = System.IO.Path.GetFileName(path);
			register(asset);
			Populate(asset, json, Resolve);
			(asset as ScriptableObject)?.SendLoaded();
			return asset;
		}

		private static Object Resolve(string path, Type type) => Resources.Load(path, type);

		internal static Type FindType(string name)
		{
			if (typesByName.TryGetValue(name, out Type type)) return type;
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
			       ?? throw new InvalidOperationException("Serializer: unknown type " + name);
			typesByName[name] = type;
			return type;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// Every public field passes here whatever its type, while Unity leaves out
					// public fields of types it cannot serialize, such as dictionaries or
					// interfaces without [SerializeReference].
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference))) yield return f;
				}
			}
		}

		private static string KeyOf(FieldInfo f)
		{
			string n = f.Name;
			return n.StartsWith("<") && n.EndsWith(">k__BackingField") ? n.Substring(1, n.IndexOf('>') - 1) : n;
		}

		internal static void Populate(object target, JObject json, Func<string, Type, Object> resolve)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				JToken token = json[KeyOf(f)] ?? json[f.Name];
				if (token != null)
				{
					f.SetValue(target, Read(token, f.FieldType, resolve));
				}
				else
				{
					Complete(target, f, 0);
				}
			}
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		/// <summary>What Unity gives a field that the data leaves out.</summary>
		internal static void Construct(object target, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Complete(target, f, depth);
			}
		}

		/// <summary>A field the data leaves out: a missing value gets Unity's default, and a [Serializable] value made by an initializer is completed.</summary>
		private static void Complete(object target, FieldInfo f, int depth)
		{
			object value = f.GetValue(target);
			if (value == null)
			{
				f.SetValue(target, DefaultOf(f, depth));
			}
			else if (depth < 7 && f.FieldType.IsClass && f.FieldType.IsSerializable && !(value is Object) && !(value is string) && !(value is IEnumerable))
			{
				Construct(value, depth + 1);
			}
		}

		private static object DefaultOf(FieldInfo f, int depth)
		{
			Type type = f.FieldType;
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (depth < 7 && type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
			    && !f.IsDefined(typeof(SerializeReference)) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object value = Activator.CreateInstance(type);
				Construct(value, depth + 1);
				return value;
			}
			return null;
		}

		internal static object Read(JToken token, Type type, Func<string, Type, Object> resolve)
		{
			if (token.Type == JTokenType.Null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : type == typeof(string) ? "" : null;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return resolve((string)token, type);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				var items = ((JArray)token).Select(t => Read(t, element, resolve)).ToArray();
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				foreach (JToken t in (JArray)token) list.Add(Read(t, element, resolve));
				return list;
			}
			if (token is JObject obj && !type.IsPrimitive)
			{
				Type actual = obj["$type"] != null ? FindType((string)obj["$type"]) : type;
				object value = Activator.CreateInstance(actual, true);
				Populate(value, obj, resolve);
				return value;
			}
			return token.ToObject(type);
		}
	}

	public interface ISerializationCallbackReceiver
	{
		/// <summary>
		/// This serializer never calls OnBeforeSerialize, since it only reads; Unity calls it
		/// before it writes the object.
		/// </summary>
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
