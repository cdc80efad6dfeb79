namespace Tekla.Reviewer.Primitives
{
	using System;
	using System.ComponentModel;
	using System.Xml.Serialization;

	/// <summary>
	/// Provides base abstraction for any search term.
	/// </summary>
	[Serializable]
	public abstract class SearchTerm
	{
		/// <summary>
		/// Determines wether this instance equals to given <paramref name="obj"/>.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns>
		/// True if given <paramref name="obj"/> is equal to this instance.
		/// </returns>
		public abstract override bool Equals(object obj);
		/// <summary>
		/// Gets a hash code for this instance.
		/// </summary>
		/// <returns>
		/// Hash code for this instance.
		/// </returns>
		public abstract override int GetHashCode();
		/// <summary>
		/// Determines whether an set of string data is match to this instances
		/// search criteria.
		/// </summary>
		/// <param name="data">
		/// A set of string data that was received from <see cref="ISearchable.GetSearchableItems()"/> method.
		/// </param>
		/// <returns>
		/// True if a specified <paramref name="data"/> match to this instance.
		/// </returns>
		public abstract bool Match(System.Collections.Generic.IEnumerable<string> data);


		/// <summary>
		/// This does nothing when there are no subscribers.
		/// </summary>
		internal void RaisePropertyChanged(string propertyName)
		{
			if (OnPropertyChanged != null)
				OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Derived setters raise this with the changed property's name, either Identifiers or
		/// Include. Equals and GetHashCode are abstract, so every term defines both together.
		/// </summary>
		public event PropertyChangedEventHandler OnPropertyChanged;
	}
}
