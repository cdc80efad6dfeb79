using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
	/// <summary>
	///   Provides a fast way to check if a model object is selected by any of several different criteria.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("Type = {Type}, Terms.Length = {Terms.Length}")]
	public class EntitySelector : INotifyPropertyChanged, ICloneable, IEquatable<EntitySelector>
	{
		/// <summary>
		///   Raised when a property changes value.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///   Raises the value of PropertyChanged with the new value.
		/// </summary>
		/// <param name="propertyName">The name of the property that's changing.</param>
		protected virtual void RaisePropertyChanged(string propertyName)
		{
			Require.ArgumentNotNullOrEmpty(propertyName, "propertyName");

			PropertyChanged.Raise(this, propertyName);
		}

		/// <summary>
		///   Indicates whether this instance and the supplied <paramref name="obj"/> are equal in value.
		/// </summary>
		/// <param name="obj">The object to compare this instance to.</param>
		/// <returns>
		///   <c>true</c> if this object and the <paramref name="obj"/> both have the same value/s, otherwise <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Requires the exact type, so a derived instance is never equal through this overload.
			if (obj.GetType() != typeof(EntitySelector))
			{
				return false;
			}

			return Equals((EntitySelector)obj);
		}

		/// <summary>
		///   Indicates whether this instance and the supplied <paramref name="other"/> are equal in value.
		/// </summary>
		/// <param name="other">The other instance to compare this instance to.</param>
		/// <returns>
		///   <c>true</c> if this object and the <paramref name="other"/> both have the same value/s, otherwise <c>false</c>.
		/// </returns>
		public bool Equals(EntitySelector other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return other.Type == Type &&
				   (ReferenceEquals(other.Terms, Terms) || (Terms != null && other.Terms != null && Terms.SequenceEqual(other.Terms)));
		}

		/// <summary>
		///   Gets a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance.</returns>
		public override int GetHashCode()
		{
			// FNV-1a style fold over the terms, seeded with the offset basis as a signed int and
			// relying on unchecked overflow wrapping. It is order-sensitive to match SequenceEqual
			// in Equals. With no terms the result is Type's hash XOR -2128831035. Terms is never
			// null here because the setter replaces null with an empty array.
			return Type.GetHashCode() ^ Terms.Aggregate(-2128831035, (current, term) => (current ^ term.GetHashCode()) * 16777619);
		}

		/// <summary>
		///   Clones this instance.
		/// </summary>
		/// <returns>A clone of this instance.</returns>
		public virtual EntitySelector Clone()
		{
			// Each term is cloned so that editing the copy's terms leaves this instance's terms
			// unchanged.
			return new EntitySelector { Type = Type, Terms = Terms.Select(t => (SearchTerm)t.Clone()).ToArray() };
		}

		/// <summary>
		///   Clones this instance.
		/// </summary>
		/// <returns>A clone of this instance.</returns>
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		///   Gets and sets the type of mechanism being used to test for object selection.
		/// </summary>
		public EntitySelectorType Type
		{
			get
			{
				return _type;
			}

			set
			{
				if (_type != value)
				{
					_type = value;
					RaisePropertyChanged("Type");
				}
			}
		}

		/// <summary>
		///   Gets and sets the search terms to use.
		///   Defaults to an empty array.
		/// </summary>
		[XmlArrayItem(typeof(BelongsToModelSearchTerm))]
		[XmlArrayItem(typeof(TextSearchTerm))]
		[XmlArrayItem(typeof(IdentifierSearchTerm))]
		public SearchTerm[] Terms
		{
			get
			{
				return _terms;
			}

			set
			{
				// Null becomes an empty array so Terms is never null; GetHashCode and Clone depend
				// on this.
				if (value == null)
				{
					value = new SearchTerm[0];
				}

				// This is a reference comparison. Assigning a distinct array with equal contents
				// still raises Terms, while changing elements in place raises nothing.
				if (_terms != value)
				{
					_terms = value;
					RaisePropertyChanged("Terms");
				}
			}
		}

		private EntitySelectorType _type;

		private SearchTerm[] _terms = new SearchTerm[0];
	}
}
