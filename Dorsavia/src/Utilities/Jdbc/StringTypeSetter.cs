using Dorsavia.Types;

namespace Dorsavia.Utilities.Jdbc
{
    /// <summary>
    /// Class StringTypeSetter
    /// </summary>
    /// ----------------------------------------------------------------------------------
    [SerializableClass]
    public class StringTypeSetter : AbstractValueByTypeSetter<string>
    {
        [SerializableField("value")]
        string _value;

        /// <summary>
        /// Constructs a new instance of StringTypeSetter.
        /// </summary>
        public StringTypeSetter()
        : base()
        { 
        }

        /// <summary>
        /// Constructs a new instance of StringTypeSetter.
        /// </summary>
        /// <param name="value">The initial value of this object.</param>
        public StringTypeSetter(string value)
            : this()
        { 
            _value = value;
        }

        /// <summary>
        /// See #AbstractValueByTypeSetter.CloneTypeSetter.
        /// </summary>
        public override AbstractValueByTypeSetter<string> CloneTypeSetter()
        {
            // Only the value is carried over. Id and ParentObject stay unset on the clone.
            StringTypeSetter clone = new StringTypeSetter();
            clone.SetObject(_value);
            return clone;
        }

        /// <summary>
        /// See #AbstractValueByTypeSetter.SetObject.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public override void SetObject(string value)
        {
            _value = value;
        }
    }

}
