// Stand-in for UniTask's completion sources and the async method builders that let UniTask and UniTask<T> be
// returned by async methods; a continuation runs synchronously when the awaited task completes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
	/// <summary>The state behind a UniTask: pending until completed once, then running its continuations.</summary>
	internal class Promise
	{
		internal UniTaskStatus status;
		private ExceptionDispatchInfo error;
		private List<Action> continuations;

		internal bool TrySetResult() => Complete(UniTaskStatus.Succeeded, null);
		internal bool TrySetCanceled(CancellationToken token) => Complete(UniTaskStatus.Canceled, new OperationCanceledException(token));
		internal bool TrySetException(Exception e) => Complete(e is OperationCanceledException ? UniTaskStatus.Canceled : UniTaskStatus.Faulted, e);

		private bool Complete(UniTaskStatus result, Exception e)
		{
			if (status != UniTaskStatus.Pending) return false;
			status = result;
			error = e == null ? null : ExceptionDispatchInfo.Capture(e);
			List<Action> run = continuations;
			continuations = null;
			if (run != null)
			{
				foreach (Action continuation in run) continuation();
			}
			return true;
		}

		/// <summary>
		/// Any number of continuations can queue here, and a finished task can be awaited again;
		/// UniTask's tasks from async methods, unlike this stub, allow only a single await.
		/// </summary>
		internal void OnCompleted(Action continuation)
		{
			if (status != UniTaskStatus.Pending) continuation();
			else (continuations ??= new List<Action>()).Add(continuation);
		}

		internal void Rethrow() => error?.Throw();
	}

	internal sealed class Promise<T> : Promise
	{
		internal T result;

		internal bool TrySetResult(T value)
		{
			if (status != UniTaskStatus.Pending) return false;
			result = value;
			return TrySetResult();
		}
	}

	public class UniTaskCompletionSource
	{
		private readonly Promise promise = new Promise();

		public UniTask Task => new UniTask(promise);
		public bool TrySetResult() => promise.TrySetResult();
	}
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
	/// <summary>Holds a suspended async method; the first await moves the state machine here, later awaits reuse it.</summary>
	internal sealed class Runner<TStateMachine> where TStateMachine : IAsyncStateMachine
	{
		private TStateMachine machine;

		private void Run() => machine.MoveNext();

		internal static Action Continuation(ref Action next, ref TStateMachine stateMachine)
		{
			if (next == null)
			{
				var runner = new Runner<TStateMachine>();
				next = runner.Run;
				runner.machine = stateMachine;
			}
			return next;
		}
	}

	public struct AsyncUniTaskMethodBuilder
	{
		private Promise promise;
		private Action next;

		public static AsyncUniTaskMethodBuilder Create() => default;
		public UniTask Task => promise == null ? default : new UniTask(promise);
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetResult() => promise?.TrySetResult();
		public void SetException(Exception exception) => (promise ??= new Promise()).TrySetException(exception);

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise();
			awaiter.OnCompleted(Runner<TStateMachine>.Continuation(ref next, ref stateMachine));
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise();
			awaiter.UnsafeOnCompleted(Runner<TStateMachine>.Continuation(ref next, ref stateMachine));
		}
	}

	public struct AsyncUniTaskMethodBuilder<T>
	{
		private Promise<T> promise;
		private Action next;
		private T result;

		public static AsyncUniTaskMethodBuilder<T> Create() => default;
		public UniTask<T> Task => promise == null ? new UniTask<T>(result) : new UniTask<T>(promise);
		public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
		public void SetStateMachine(IAsyncStateMachine stateMachine) { }
		public void SetException(Exception exception) => (promise ??= new Promise<T>()).TrySetException(exception);

		public void SetResult(T value)
		{
			if (promise == null) result = value;
			else promise.TrySetResult(value);
		}

		public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise<T>();
			awaiter.OnCompleted(Runner<TStateMachine>.Continuation(ref next, ref stateMachine));
		}

		public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
			where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
		{
			promise ??= new Promise<T>();
			awaiter.UnsafeOnCompleted(Runner<TStateMachine>.Continuation(ref next, ref stateMachine));
		}
	}
}
