using System.Collections.Generic;
using System.Linq;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// The properties of a property set or complex property; equal when the same properties stand in
    /// the same order.
    /// </summary>
    public class Ifc2X3PropertyCollection : List<object>
    {
        public Ifc2X3PropertyCollection(IEnumerable<object> properties)
            : base(properties)
        {
        }

        public override bool Equals(object obj)
        {
            var other = obj as Ifc2X3PropertyCollection;
            return other != null && this.SequenceEqual(other);
        }

        public override int GetHashCode()
        {
            int hash = Count;
            foreach (object property in this)
            {
                hash = hash * 31 + (property == null ? 0 : property.GetHashCode());
            }
            return hash;
        }
    }
}
