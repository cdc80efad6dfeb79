namespace Tekla.Reviewer.Primitives
{
	using System;

	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;

	/// <summary>
	/// Provides a mechanism for searching data that is result of
	/// <see cref="ISearchable.GetSearchableItems()"/> method.
	/// </summary>
	public abstract class IdSetSearchTerm : SearchTerm
	{
		/// <inheritdoc />
		public override bool Match(IEnumerable<string> data)
		{
			// Null data overlaps nothing, so it matches only when Include is false.
			if (data == null)
			{
				return !Include;
			}

			// A single shared identifier, ignoring case, is a hit. For example, with set {"A"} and
			// data {"a","b"}, the result is true when Include is true and false when it is not.
			return _identifiersSet.Overlaps(data) == Include;
		}


		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			var value = obj as IdSetSearchTerm;

			if (value == null)
			{
				return false;
			}

			return _include == value._include && _identifiersSet.SetEquals(value._identifiersSet);
		}


		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Summing is order-independent and uses the set's case-insensitive comparer, so sets
			// equal under Equals get the same hash.
			return _identifiersSet.Aggregate(0, (returns, current) => returns + StringComparer.OrdinalIgnoreCase.GetHashCode(current)) ^ _include.GetHashCode();
		}


		private bool _include;
		/// <summary>
		/// Identifiers of items to which applying Include.
		/// </summary>
		public string[] Identifiers
		{
			get
			{
				// Returns a new array, so editing it leaves the term unchanged.
				return _identifiersSet.ToArray();
			}

			set
			{
				if (value == null)
				{
					_identifiersSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

					RaisePropertyChanged("Identifiers");
				}
				else
				{
					// Raises the event only when contents differ, ignoring case and duplicates. A
					// null value always resets and raises.
					if (!_identifiersSet.SetEquals(value))
					{
						_identifiersSet = new HashSet<string>(value, StringComparer.OrdinalIgnoreCase);

						RaisePropertyChanged("Identifiers");
					}
				}
			}
		}

		private ISet<string> _identifiersSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


		/// <summary>
		/// Search items include condition. If true then matching items included on search.
		/// If false the search items matching would be excluded from search.
		/// </summary>
		public bool Include
		{
			get { return _include; }
			set
			{
				if (_include != value)
				{
					_include = value;

					RaisePropertyChanged("Include");
				}
			}
		}
	}
}
