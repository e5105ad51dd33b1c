// Stand-in for UnityEngine.Pool: object pools and the shared list pool (ListPool).
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
	public interface IObjectPool<T> where T : class
	{
		void Release(T element);
	}

	/// <summary>Gives its object back to the pool when disposed, for the using pattern.</summary>
	public struct PooledObject<T> : IDisposable where T : class
	{
		private readonly T value;
		private readonly IObjectPool<T> pool;

		internal PooledObject(T value, IObjectPool<T> pool)
		{
			this.value = value;
			this.pool = pool;
		}

		void IDisposable.Dispose() => pool.Release(value);
	}

	public class ObjectPool<T> : IObjectPool<T> where T : class
	{
		private readonly Stack<T> inactive;
		private readonly Func<T> createFunc;
		private readonly Action<T> actionOnGet;
		private readonly Action<T> actionOnRelease;
		private readonly Action<T> actionOnDestroy;
		private readonly bool collectionCheck;
		private readonly int maxSize;

		/// <summary>
		/// Unity's ObjectPool throws here on a null createFunc or a maxSize below one, but this
		/// stub keeps both as given: a null createFunc fails only at the first Get from an empty
		/// pool, and a maxSize of zero destroys every released object.
		/// </summary>
		public ObjectPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
			bool collectionCheck = true, int defaultCapacity = 10, int maxSize = 10000)
		{
			inactive = new Stack<T>(defaultCapacity);
			this.createFunc = createFunc;
			this.actionOnGet = actionOnGet;
			this.actionOnRelease = actionOnRelease;
			this.actionOnDestroy = actionOnDestroy;
			this.collectionCheck = collectionCheck;
			this.maxSize = maxSize;
		}

		public T Get()
		{
			T element = inactive.Count == 0 ? createFunc() : inactive.Pop();
			actionOnGet?.Invoke(element);
			return element;
		}

		public PooledObject<T> Get(out T v) => new PooledObject<T>(v = Get(), this);

		public void Release(T element)
		{
			if (collectionCheck && inactive.Contains(element)) throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
			actionOnRelease?.Invoke(element);
			if (inactive.Count < maxSize) inactive.Push(element);
			else actionOnDestroy?.Invoke(element);
		}
	}

	/// <summary>One shared pool per collection type; collections come back cleared.</summary>
	public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
	{
		private static readonly ObjectPool<TCollection> pool = new ObjectPool<TCollection>(() => new TCollection(), null, c => c.Clear());

		public static PooledObject<TCollection> Get(out TCollection value) => pool.Get(out value);
	}

	public class ListPool<T> : CollectionPool<List<T>, T> { }
}
