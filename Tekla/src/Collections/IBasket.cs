namespace Tekla.Collections
{
	using System.Collections.Generic;

	/// <summary>
	/// A set-like collection; Add tells whether the value was new.
	/// </summary>
	public interface IBasket<TValue> : ICollection<TValue>
	{
		new bool Add(TValue value);

		void Add(TValue[] values);

		void Remove(TValue[] values);

		void Replace(TValue[] values);

		bool Overlaps(TValue[] values);
	}
}
