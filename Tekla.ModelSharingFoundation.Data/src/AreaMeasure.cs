using System.Diagnostics;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Area measure that wraps a double value.
    /// </summary>
    /// <remarks>
    /// Currently mm².
    /// </remarks>
    [DebuggerDisplay("{value} mm^2")]
    public struct AreaMeasure : System.IEquatable<AreaMeasure>
    {
        /// <summary>
        /// The wrapped value is never range-checked, so negative, zero, NaN and infinite areas are
        /// stored and returned unchanged.
        /// </summary>
        private readonly double value;

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaMeasure" /> structure.
        /// </summary>
        /// <param name="value">The value.</param>
        public AreaMeasure(double value)
        {
            this.value = value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="AreaMeasure"/> to <see cref="double"/>.
        /// </summary>
        /// <param name="areaMeasure">The area measure.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator double(AreaMeasure areaMeasure)
        {
            return areaMeasure.value;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="double" /> to <see cref="AreaMeasure" />.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator AreaMeasure(double value)
        {
            // Any double converts silently, so plain numbers can be passed wherever an area is
            // expected; the mm² unit is taken on trust.
            return new AreaMeasure(value);
        }

        /// <summary>
        /// Converts this instance to double.
        /// </summary>
        /// <returns>The wrapped value of this instance</returns>
        public double ToDouble()
        {
            return this.value;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash comes from the same double that Equals compares, so equal measures always
            // hash alike.
            return this.value.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>True if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return obj is AreaMeasure && Equals((AreaMeasure)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="AreaMeasure" /> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="AreaMeasure" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="AreaMeasure" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(AreaMeasure other)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so a NaN area still equals
            // itself and can be found as a dictionary key.
            return this.value.Equals(other.value);
        }

        /// <summary>
        /// Returns string form of this object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // No format provider is given, so the current culture picks the decimal separator,
            // e.g. "1,5 mm^2" under a comma culture.
            return string.Format("{0} mm^2", this.value);
        }
    }
}
