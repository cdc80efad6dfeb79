using System.Diagnostics;

using ContractVerification = System.Diagnostics.Contracts.Contract;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Direction vector that wraps a unit vector. It is a direction in 3d space.
    /// </summary>
    [DebuggerDisplay("{value.X} {value.Y} {value.Z}")]
    public struct DirectionVector : System.IEquatable<DirectionVector>
    {
        /// <summary>
        /// This field is readonly and is the only state, so the struct cannot change after
        /// construction.
        /// </summary>
        private readonly Tekla.Common.Geometry.UnitVector3 value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectionVector" /> struct.
        /// </summary>
        /// <param name="value">The value.</param>
        public DirectionVector(Tekla.Common.Geometry.UnitVector3 value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the x-component of the direction.
        /// </summary>
        /// <value>
        /// The x-component of the direction.
        /// </value>
        public LengthMeasure X
        {
            get
            {
                // The component is wrapped in LengthMeasure only as a carrier. For a unit vector
                // each component lies between -1 and 1, e.g. the x axis gives 1, 0, 0.
                return new LengthMeasure(this.value.X);
            }
        }

        /// <summary>
        /// Gets the y-component of the direction.
        /// </summary>
        /// <value>
        /// The y-component of the direction.
        /// </value>
        public LengthMeasure Y
        {
            get
            {
                return new LengthMeasure(this.value.Y);
            }
        }

        /// <summary>
        /// Gets the z-component of the direction.
        /// </summary>
        /// <value>
        /// The z-component of the direction.
        /// </value>
        public LengthMeasure Z
        {
            get
            {
                return new LengthMeasure(this.value.Z);
            }
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="DirectionVector"/> to <see cref="Tekla.Common.Geometry.UnitVector3"/>.
        /// </summary>
        /// <param name="directionVector">The direction vector.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator Tekla.Common.Geometry.UnitVector3(DirectionVector directionVector)
        {
            // Conversions run both ways implicitly, so DirectionVector and UnitVector3 can be used
            // interchangeably in calls.
            return directionVector.value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="Tekla.Common.Geometry.UnitVector3"/> to <see cref="DirectionVector"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator DirectionVector(Tekla.Common.Geometry.UnitVector3 value)
        {
            return new DirectionVector(value);
        }

        /// <summary>
        /// Converts this instance to equivalent <see cref="Tekla.Common.Geometry.Vector3"/>.
        /// </summary>
        /// <returns>
        /// The equivalent of this instance to <see cref="Tekla.Common.Geometry.Vector3"/>
        /// </returns>
        public Tekla.Common.Geometry.Vector3 ToVector3()
        {
            // As a Vector3, the value no longer carries the unit-length guarantee in its type.
            return (Tekla.Common.Geometry.Vector3)this.value;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hash and equality both defer to UnitVector3, so they agree exactly as far as its own
            // pair does.
            return this.value.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>Boolean flag indicating whether instance is equal to another object or not.</returns>
        public override bool Equals(object obj)
        {
            return obj is DirectionVector && this.Equals((DirectionVector)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="DirectionVector" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="DirectionVector" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="DirectionVector" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DirectionVector other)
        {
            return this.value.Equals(other.value);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Unlike AreaMeasure, no unit text is appended.
            return this.value.ToString();
        }
    }
}
