using System;

using Dorsavia.Types;

namespace Dorsavia.Utilities.Jdbc
{
    /// <summary>
    /// Class GuidTypeSetter
    /// </summary>
    /// ----------------------------------------------------------------------------------
    [SerializableClass("UUIDTypeSetter")]
    public class GuidTypeSetter: AbstractValueByTypeSetter<Guid?>
    {
        /// <summary>
        /// The class is serialized under the name "UUIDTypeSetter", not its own type name.
        /// </summary>
        [SerializableField("value")]
        private Guid? _value;

        /// <summary>
        /// Constructs a new instance of <see cref="GuidTypeSetter"/>.
        /// </summary>
        public GuidTypeSetter()
            : base()
        { 
        }

        /// <summary>
        /// Constructs a new instance of <see cref="GuidTypeSetter"/> that has the given value.
        /// </summary>
        /// <param name="value">The initial value of this object.</param>
        public GuidTypeSetter(Guid? value) : this()
        { 
            _value = value;
        }

        /// <summary>
        /// See #AbstractValueByTypeSetter.CloneTypeSetter.
        /// </summary>
        public override AbstractValueByTypeSetter<Guid?> CloneTypeSetter()
        {
            // Only the value is carried over. Id and ParentObject stay unset on the clone.
            GuidTypeSetter clone = new GuidTypeSetter();
            clone.SetObject(_value);
            return clone;
        }

        /// <summary>
        /// See #AbstractValueByTypeSetter.SetObject.
        /// </summary>
        public override void SetObject(Guid? value)
        {
            _value = value;
        }
    }

}
