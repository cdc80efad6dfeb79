namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Holds tuples of (<see cref="ReferenceObject"/>, <see cref="AttributeEntryType"/>, some value).
    /// e.g. (Name, "J1028-0015:5111-1") - a ReferenceObject can then have multiple AttributeEntries
    /// </summary>
    public class ReferenceObjectAttributeEntry
    {
        /// <summary>
        /// The value's type is not checked against AttributeEntryType. Readers must cast
        /// AttributeValue to match the entry type.
        /// </summary>
        public ReferenceObjectAttributeEntry(ReferenceObject referenceObject, ReferenceObjectAttributeEntryType attributeEntryType, object attributeValue)
        {
            AttributeValue = attributeValue;
            ReferenceObject = referenceObject;
            AttributeEntryType = attributeEntryType;
        }

        public ReferenceObject ReferenceObject { get; private set; }

        public ReferenceObjectAttributeEntryType AttributeEntryType { get; private set; }

        public object AttributeValue { get; private set; }

        public override string ToString()
        {
            // Prints as "object: type value", using ReferenceObject.ToString for the first part.
            return string.Format("{0}: {1} {2}", ReferenceObject, AttributeEntryType, AttributeValue);
        }
    }
}
