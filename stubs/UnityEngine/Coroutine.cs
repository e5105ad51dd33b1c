// Stand-in for UnityEngine.Coroutine and the yield instruction WaitForSeconds: a coroutine runs
// its IEnumerator up to the next yield once per frame; a yielded IEnumerator runs nested, a yielded Coroutine is waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		private int resumeFrame;
		private float resumeTime;
		private Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}

		/// <summary>Runs the coroutine to its next yield if what it waits for is over; it ends with its object.</summary>
		internal void Step()
		{
			if (done) return;
			if (owner.isDestroyed || !owner.gameObject.IsLive || !owner.gameObject.activeInHierarchy)
			{
				done = true;
				return;
			}
			if (Time.frameCount < resumeFrame || Time.time < resumeTime || (waitFor != null && !waitFor.done)) return;
			waitFor = null;
			try
			{
				while (stack.Count > 0 && !done)
				{
					IEnumerator top = stack.Peek();
					if (!top.MoveNext())
					{
						stack.Pop();
						continue;
					}
					resumeFrame = Time.frameCount + 1;
					switch (top.Current)
					{
						case IEnumerator nested:
							stack.Push(nested);
							continue;
						case WaitForSeconds wait:
							resumeTime = Time.time + wait.seconds;
							break;
						case Coroutine other:
							waitFor = other;
							break;
					}
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e, owner);
			}
			done = true;
		}
	}
}
