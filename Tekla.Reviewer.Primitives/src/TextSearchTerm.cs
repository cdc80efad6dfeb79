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
	public sealed class TextSearchTerm : SearchTerm
	{
		/// <see cref="PrimitiveExtensions.Contains(string, string, StringComparison)"/>
		private const StringComparison ComparisonType = StringComparison.InvariantCultureIgnoreCase;

		private string _text = String.Empty;


		/// <inheritdoc/>
		public override bool Match(IEnumerable<string> data)
		{
			if (data == null)
			{
				return true;
			}

			return data.Any(value => value.Contains(Text, ComparisonType));
		}


		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			var value = obj as TextSearchTerm;

			return value != null && Text.Equals(value.Text, ComparisonType);
		}


		/// <inheritdoc />
		public override int GetHashCode()
		{
			return Text.ToUpper().GetHashCode();
		}


		/// <summary>
		/// The text to search for.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (_text != value)
				{
					_text = value;

					RaisePropertyChanged("Text");
				}
			}
		}
	}
}
