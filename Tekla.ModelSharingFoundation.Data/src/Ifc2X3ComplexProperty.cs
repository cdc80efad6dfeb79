/*
 * Represents a named group of properties that compares by value. The properties passed in are
 * wrapped in an Ifc2X3PropertyCollection and exposed for reading through Properties. Equality and
 * the hash both use Name, Description and that collection.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3ComplexProperty : IEquatable<Ifc2X3ComplexProperty>
	{
		private readonly Ifc2X3PropertyCollection propertyCollection;

		public Ifc2X3ComplexProperty(string name, string description, string usageName, IEnumerable<object> properties)
		{
			Name = name;
			Description = description;
			UsageName = usageName;
			this.propertyCollection = new Ifc2X3PropertyCollection(properties);
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string UsageName { get; private set; }
		public IEnumerable<object> Properties { get { return this.propertyCollection; } }

		/// <summary>
		/// UsageName takes no part in equality or the hash, so two groups that differ only in
		/// UsageName are equal.
		/// </summary>
		public bool Equals(Ifc2X3ComplexProperty other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			return string.Equals(Name, other.Name) && string.Equals(Description, other.Description) && this.propertyCollection.Equals(other.propertyCollection);
		}

		public override int GetHashCode()
		{
			return (Name == null ? 0 : Name.GetHashCode()) ^ (Description == null ? 0 : Description.GetHashCode()) ^ this.propertyCollection.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is Ifc2X3ComplexProperty && Equals((Ifc2X3ComplexProperty)obj);
		}

		/// <summary>
		/// Builds "Name Description " and then adds a tab and a newline before each property's own
		/// text, so with an empty collection only the header is returned.
		/// </summary>
		public override string ToString()
		{
			var result = new StringBuilder();
			result.AppendFormat("{0} {1} ", Name, Description);
			foreach (var property in this.propertyCollection)
			{
				result.AppendFormat("\t\n{0}", property);
			}
			return result.ToString();
		}
	}
}
