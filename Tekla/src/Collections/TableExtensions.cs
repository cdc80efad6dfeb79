/*
 * Lookup helpers over ITable that fall back to a factory, a new instance or a default when a key
 * is missing. The GetOrAdd forms also store the value they create.
 */
namespace Tekla.Collections
{
	using System;

	public static class TableExtensions
	{
		public static TValue GetValue<TKey, TValue>(this ITable<TKey, TValue> table, TKey key, Func<TKey, TValue> valueFactory)
		{
			if (table == null)
				throw new ArgumentNullException("table");

			if (valueFactory == null)
				throw new ArgumentNullException("valueFactory");

			TValue result;
			// A null key skips the lookup and goes straight to the factory, which then receives
			// null.
			if (key != null && table.TryGetValue(key, out result))
				return result;

			return valueFactory(key);
		}

		public static TValue GetOrAdd<TKey, TValue>(this ITable<TKey, TValue> instance, TKey key) where TValue : new()
		{
			TValue value;
			if (!instance.TryGetValue(key, out value))
			{
				// Add is passed only the new value, and key is used solely for the lookup.
				instance.Add(value = new TValue());
			}
			return value;
		}

		public static TValue GetOrAdd<TKey, TValue>(this ITable<TKey, TValue> instance, TKey key, Func<TKey, TValue> valueFactory)
		{
			TValue value;
			if (!instance.TryGetValue(key, out value))
			{
				instance.Add(value = valueFactory(key));
			}
			return value;
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this ITable<TKey, TValue> instance, TKey key)
		{
			TValue result;
			// A null key returns default without calling TryGetValue.
			if (key != null && instance.TryGetValue(key, out result))
				return result;

			return default(TValue);
		}

		public static TValue GetValueOrDefault<TKey, TValue>(this ITable<TKey, TValue> instance, TKey key, TValue defaultValue)
		{
			TValue result;
			if (key != null && instance.TryGetValue(key, out result))
				return result;

			return defaultValue;
		}
	}
}
