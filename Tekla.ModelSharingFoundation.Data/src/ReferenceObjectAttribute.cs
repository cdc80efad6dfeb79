/*
 * Holds one name, one value of any type and an optional description, all set once in the
 * constructor and read-only afterwards.
 */
namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// One named value shown for a reference object.
    /// </summary>
    public class ReferenceObjectAttribute
    {
        /// <summary>
        /// The description stays null.
        /// </summary>
        public ReferenceObjectAttribute(string name, object value)
            : this(name, value, null)
        {
        }

        public ReferenceObjectAttribute(string name, object value, string description)
        {
            Name = name;
            Value = value;
            Description = description;
        }

        public string Name { get; private set; }
        /// <summary>
        /// Models turns this value into text with the current culture, giving null for a null
        /// value.
        /// </summary>
        public object Value { get; private set; }
        public string Description { get; private set; }
    }
}
