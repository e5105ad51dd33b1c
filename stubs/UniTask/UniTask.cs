// Stand-in for Cysharp.Threading.Tasks (UniTask): awaitable tasks that resume inside UnityEngine.FrameLoop.RunFrame, on the
// calling thread. Waits are checked once a frame; a cancelled token ends them with OperationCanceledException at the await.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
	public enum UniTaskStatus
	{
		Pending,
		Succeeded,
		Faulted,
		Canceled
	}

	public enum PlayerLoopTiming
	{
		Update
	}

	[AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
	public readonly struct UniTask
	{
		private readonly Promise promise;

		internal UniTask(Promise promise)
		{
			this.promise = promise;
		}

		public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;

		public Awaiter GetAwaiter() => new Awaiter(promise);

		public IEnumerator ToCoroutine() => WaitInCoroutine(this);

		public static UniTask CompletedTask => default;

		/// <summary>
		/// The timing argument is ignored here, as it is in WaitWhile and Delay; UniTask checks the
		/// predicate at the chosen player-loop timing.
		/// </summary>
		public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
			=> Wait(predicate, cancellationToken, cancelImmediately);

		public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
			=> Wait(() => !predicate(), cancellationToken, cancelImmediately);

		public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
			=> WaitForSeconds((float)delayTimeSpan.TotalSeconds, ignoreTimeScale, delayTiming, cancellationToken, cancelImmediately);

		/// <summary>Resumes on the first frame at which the game time has moved on by the duration.</summary>
		public static UniTask WaitForSeconds(float duration, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
		{
			// ignoreTimeScale and delayTiming go unused, so Delay and this wait always follow
			// Time.time; UniTask counts unscaled time when ignoreTimeScale is set.
			float end = UnityEngine.Time.time + duration;
			int frame = UnityEngine.Time.frameCount;
			return Wait(() => UnityEngine.Time.time >= end && UnityEngine.Time.frameCount > frame, cancellationToken, cancelImmediately);
		}

		/// <summary>Completes once <paramref name="done"/> holds: at once if it already does, else at the first frame it does.</summary>
		private static UniTask Wait(Func<bool> done, CancellationToken token, bool cancelImmediately)
		{
			var promise = new Promise();
			if (Check(promise, done, token)) return new UniTask(promise);
			if (cancelImmediately && token.CanBeCanceled) token.Register(() => promise.TrySetCanceled(token));
			FrameLoop.waits.Add(() => promise.status != UniTaskStatus.Pending || Check(promise, done, token));
			return new UniTask(promise);
		}

		private static bool Check(Promise promise, Func<bool> done, CancellationToken token)
		{
			try
			{
				if (token.IsCancellationRequested) return promise.TrySetCanceled(token);
				return done() && promise.TrySetResult();
			}
			catch (Exception e)
			{
				return promise.TrySetException(e);
			}
		}

		private static IEnumerator WaitInCoroutine(UniTask task)
		{
			while (task.Status == UniTaskStatus.Pending) yield return null;
			task.GetAwaiter().GetResult();
		}

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			private readonly Promise promise;

			internal Awaiter(Promise promise)
			{
				this.promise = promise;
			}

			public bool IsCompleted => promise == null || promise.status != UniTaskStatus.Pending;
			public void GetResult() => promise?.Rethrow();
			public void OnCompleted(Action continuation) => promise.OnCompleted(continuation);
			public void UnsafeOnCompleted(Action continuation) => promise.OnCompleted(continuation);
		}
	}

	[AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
	public readonly struct UniTask<T>
	{
		private readonly Promise<T> promise;
		private readonly T result;

		internal UniTask(Promise<T> promise)
		{
			this.promise = promise;
			result = default;
		}

		internal UniTask(T result)
		{
			promise = null;
			this.result = result;
		}

		public UniTaskStatus Status => promise?.status ?? UniTaskStatus.Succeeded;

		public Awaiter GetAwaiter() => new Awaiter(this);

		public readonly struct Awaiter : ICriticalNotifyCompletion
		{
			private readonly UniTask<T> task;

			internal Awaiter(UniTask<T> task)
			{
				this.task = task;
			}

			public bool IsCompleted => task.Status != UniTaskStatus.Pending;

			public T GetResult()
			{
				if (task.promise == null) return task.result;
				task.promise.Rethrow();
				return task.promise.result;
			}

			public void OnCompleted(Action continuation) => task.promise.OnCompleted(continuation);
			public void UnsafeOnCompleted(Action continuation) => task.promise.OnCompleted(continuation);
		}
	}

	public static class UniTaskExtensions
	{
		/// <summary>Lets the task run on without awaiting it; an exception other than cancellation is logged.</summary>
		public static void Forget(this UniTask task)
		{
			UniTask.Awaiter awaiter = task.GetAwaiter();
			if (awaiter.IsCompleted) Log(awaiter.GetResult);
			else awaiter.OnCompleted(() => Log(awaiter.GetResult));
		}

		private static void Log(Action getResult)
		{
			try
			{
				getResult();
			}
			catch (OperationCanceledException)
			{
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}
	}
}
