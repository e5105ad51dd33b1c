// Stand-in for UnityEngine.ScriptableObject: a data asset; Awake and OnEnable run when it is created or loaded.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.Construct(so);
			so.name = "";
			so.SendLoaded();
			return so;
		}

		internal void SendLoaded()
		{
			SendMessageToSelf("Awake");
			SendMessageToSelf("OnEnable");
		}

		internal void SendMessageToSelf(string message)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null)
				{
					// An exception from Awake or OnEnable leaves here wrapped in a
					// TargetInvocationException, where Unity logs it and goes on.
					m.Invoke(this, null);
					return;
				}
			}
		}
	}
}
