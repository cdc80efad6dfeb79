/*
 * Holds one named property with an untyped value and compares by value on name, description and
 * value. ToString renders "Name: Value".
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3PropertySingleValue : IEquatable<Ifc2X3PropertySingleValue>
	{
		public Ifc2X3PropertySingleValue(string name, string description, object value)
		{
			Name = name;
			Description = description;
			Value = value;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public object Value { get; private set; }

		public bool Equals(Ifc2X3PropertySingleValue other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			// object.Equals defers to the value's own Equals, so a boxed int 5 and a boxed double
			// 5.0 are not equal, while two null values are.
			return string.Equals(Name, other.Name) && string.Equals(Description, other.Description) && object.Equals(Value, other.Value);
		}

		public override int GetHashCode()
		{
			return (Name == null ? 0 : Name.GetHashCode()) ^ (Description == null ? 0 : Description.GetHashCode()) ^ (Value == null ? 0 : Value.GetHashCode());
		}

		public override bool Equals(object obj)
		{
			return obj is Ifc2X3PropertySingleValue && Equals((Ifc2X3PropertySingleValue)obj);
		}

        public override string ToString()
        {
            return string.Format("{0}: {1}", Name, Value);
        }
	}
}
