namespace Tekla.Collections
{
	using System.Collections.Generic;

	/// <summary>
	/// A collection of values looked up by the key each value gives.
	/// </summary>
	public interface ITable<TKey, TValue> : IEnumerable<TValue>
	{
		bool Add(TValue value);

		bool TryGetValue(TKey key, out TValue value);

		int Count { get; }

		IEnumerable<TKey> Keys { get; }
	}
}
