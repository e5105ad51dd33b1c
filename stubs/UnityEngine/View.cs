// Stand-in for Unity's prefab loading: a view is a GameObject tree described in JSON (filled in with the GameObject stand-in).
using System;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static partial class Serializer
	{
		internal static GameObject LoadView(JObject json, Action<Object> register) => throw new NotImplementedException("views");
	}

	public class GameObject : Object
	{
		public Component GetComponent(Type type) => null;
	}

	public class Component : Object
	{
	}
}
