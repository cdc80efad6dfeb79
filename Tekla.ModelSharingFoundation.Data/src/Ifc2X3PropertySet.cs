/*
 * Represents a property set identified by a GUID, with a name, a description and properties
 * wrapped in an Ifc2X3PropertyCollection. Equality and the hash cover the GUID, Name, Description
 * and the collection. ToString prints the header followed by each property.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Tekla.ModelSharingFoundation.Data
{
	public sealed class Ifc2X3PropertySet : IEquatable<Ifc2X3PropertySet>
	{
		private readonly Ifc2X3PropertyCollection propertyCollection;

		public Ifc2X3PropertySet(Guid propertySetValue, string name, string description, IEnumerable<object> properties)
		{
			PropertySetGuid = propertySetValue;
			Name = name;
			Description = description;
			this.propertyCollection = new Ifc2X3PropertyCollection(properties);
		}

		public Guid PropertySetGuid { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		/// <summary>
		/// Returns the internal collection itself rather than a copy, so any change made through it
		/// also changes the results of Equals and GetHashCode; avoid that while the set is a hash
		/// key.
		/// </summary>
		public IList<object> Properties {  get { return this.propertyCollection; } }

		public bool Equals(Ifc2X3PropertySet other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			return PropertySetGuid.Equals(other.PropertySetGuid) && string.Equals(Name, other.Name) && string.Equals(Description, other.Description) &&
				this.propertyCollection.Equals(other.propertyCollection);
		}

		public override int GetHashCode()
		{
			return PropertySetGuid.GetHashCode() ^ (Name == null ? 0 : Name.GetHashCode()) ^ (Description == null ? 0 : Description.GetHashCode()) ^ this.propertyCollection.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is Ifc2X3PropertySet && Equals((Ifc2X3PropertySet)obj);
		}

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
