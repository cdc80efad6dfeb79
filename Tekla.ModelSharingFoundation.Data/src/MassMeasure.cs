/*
 * Wraps a double as a mass value that converts implicitly to double and prints with a kg suffix.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Represents a mass measure in kilograms
    /// </summary>
    public struct MassMeasure : IEquatable<MassMeasure>
    {
        private readonly double value;

        public MassMeasure(double value)
        {
            this.value = value;
        }

        /// <summary>
        /// Conversion runs only toward double; making a MassMeasure from a number needs the
        /// constructor.
        /// </summary>
        public static implicit operator double(MassMeasure massMeasure)
        {
            return massMeasure.value;
        }

        public double ToDouble()
        {
            return value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is MassMeasure && Equals((MassMeasure)obj);
        }

        /// <summary>
        /// This uses double.Equals, so two NaN values compare equal here, unlike the == operator on
        /// doubles.
        /// </summary>
        public bool Equals(MassMeasure other)
        {
            return value.Equals(other.value);
        }

        public override string ToString()
        {
            return string.Format("{0} kg", value);
        }
    }
}
