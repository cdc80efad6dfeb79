namespace Tekla.Collections
{
	#region Using Directives

	using System;
	using System.Collections.Generic;

	#endregion Using Directives

	/// <summary>
	/// Used to create large collections but avoid excessive cost for enlarging collections.
	/// </summary>
	/// <remarks>
	/// This class uses pooled objects to support reusing large collections rather than creating new ones.
	/// This is done specifically to reduce the number of times that a large collection needs to be resized.
	/// In order to keep these objects pooled for reuse, they must be carefully disposed of when finished.
	/// Use the <see cref="UsingDictionary"/> and <see cref="UsingList"/> methods for a simple disposal of these objects.
	/// </remarks>
	public static class LargeCollections
	{
		/// <summary>
		/// Pooled collections start with room for this many entries, so filling up to it never
		/// resizes.
		/// </summary>
		public const int MinimumCapacity = 200000;

		public static void UsingDictionary<TKey, TValue>(Action<Dictionary<TKey, TValue>> action)
		{
			// The finally block returns the collection even if action throws; action must keep no
			// reference, since the instance is cleared and handed to the next caller.
			var disposable = GetDictionary<TKey, TValue>();
			try
			{
				action(disposable);
			}
			finally
			{
				PutDictionary(disposable);
			}
		}

		public static Dictionary<TKey, TValue> GetDictionary<TKey, TValue>()
		{
			return GetFromPool(DictionaryPool<TKey, TValue>.Pool, () => new Dictionary<TKey, TValue>(MinimumCapacity));
		}

		public static void PutDictionary<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException(nameof(dictionary));
			}
			// Clear keeps the capacity, so the next caller gets an empty dictionary that is still
			// large.
			dictionary.Clear();
			PutIntoPool(DictionaryPool<TKey, TValue>.Pool, dictionary);
		}

		public static void UsingList<TItem>(Action<List<TItem>> action)
		{
			var disposable = GetList<TItem>();
			try
			{
				action(disposable);
			}
			finally
			{
				PutList(disposable);
			}
		}

		public static List<TItem> GetList<TItem>()
		{
			return GetFromPool(ListPool<TItem>.Pool, () => new List<TItem>(MinimumCapacity));
		}

		public static void PutList<TItem>(List<TItem> list)
		{
			if (list == null)
			{
				throw new ArgumentNullException("list");
			}
			// Lists below the minimum are refused so every pooled list keeps full size.
			if (list.Capacity < MinimumCapacity)
			{
				throw new ArgumentException("List does not meet minimum capacity requirements.", "list");
			}
			list.Clear();
			PutIntoPool(ListPool<TItem>.Pool, list);
		}

		private static T GetFromPool<T>(Queue<T> pool, Func<T> createNew)
		{
			// The lock only guards the queue; a new collection is created outside it so a large
			// allocation does not block other callers.
			lock (pool)
			{
				if (pool.Count > 0)
				{
					return pool.Dequeue();
				}
			}
			return createNew();
		}

		private static void PutIntoPool<T>(Queue<T> pool, T value)
		{
			lock (pool)
			{
				pool.Enqueue(value);
			}
		}

		/// <summary>
		/// Each TKey/TValue pair gets its own static queue through this generic class.
		/// </summary>
		private static class DictionaryPool<TKey, TValue>
		{
			public static readonly Queue<Dictionary<TKey, TValue>> Pool = new Queue<Dictionary<TKey, TValue>>();
		}

		private static class ListPool<TItem>
		{
			public static readonly Queue<List<TItem>> Pool = new Queue<List<TItem>>();
		}
	}
}
