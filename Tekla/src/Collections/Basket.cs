/*
 * Unordered set of distinct values, backed by a HashSet with the default equality comparer. The
 * array overloads add, remove or replace many values in one call, and nearly every public member
 * is virtual so subclasses can intercept changes.
 */
namespace Tekla.Collections
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;

	#endregion Using Directives

	public class Basket<TValue> : IBasket<TValue>
	{
		#region Fields

		private readonly HashSet<TValue> set = new HashSet<TValue>();

		#endregion Fields

		public Basket()
		{
		}

		public Basket(TValue[] values)
		{
			Add(values);
		}

		public virtual void Clear()
		{
			set.Clear();
		}

		/// <summary>
		/// Returns false when the value is already present, and the set is left unchanged.
		/// </summary>
		public virtual bool Add(TValue value)
		{
			return set.Add(value);
		}

		/// <summary>
		/// ICollection&lt;T&gt;.Add returns void, so the bool result is dropped and a duplicate is
		/// ignored silently.
		/// </summary>
		void ICollection<TValue>.Add(TValue value)
		{
			Add(value);
		}

		public virtual void Add(TValue[] values)
		{
			set.UnionWith(values);
		}

		public virtual bool Remove(TValue value)
		{
			return set.Remove(value);
		}

		public virtual void Remove(TValue[] values)
		{
			set.ExceptWith(values);
		}

		public virtual void Replace(TValue[] values)
		{
			// Clearing first leaves the basket holding exactly the distinct values of the array.
			set.Clear();
			set.UnionWith(values);
		}

		public virtual bool Contains(TValue value)
		{
			return set.Contains(value);
		}

		public bool Overlaps(TValue[] values)
		{
			return set.Overlaps(values);
		}

		public virtual void CopyTo(TValue[] array, int arrayIndex)
		{
			set.CopyTo(array, arrayIndex);
		}

		public virtual IEnumerator<TValue> GetEnumerator()
		{
			return set.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual int Count
		{
			get { return set.Count; }
		}

		bool ICollection<TValue>.IsReadOnly => false;
	}
}
