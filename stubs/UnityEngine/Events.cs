// Stand-in for UnityEngine.Events: UnityEvent (no argument or one) with listeners added at run time, and the UnityAction delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<Delegate> listeners = new List<Delegate>();

		private protected void Add(Delegate call) => listeners.Add(call);
		private protected void Remove(Delegate call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();
		private protected Delegate[] Calls => listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);

		public void Invoke()
		{
			foreach (Delegate call in Calls) ((UnityAction)call)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls) ((UnityAction<T0>)call)(arg0);
		}
	}
}
