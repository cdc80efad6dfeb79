/*
 * Wraps a length in millimetres as a value type that converts implicitly to and from double and
 * compares by the underlying double. ToString prints the value with an mm suffix.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
	public struct LengthMeasure : IEquatable<LengthMeasure>
	{
		public LengthMeasure(double milliMeters)
		{
			this.value = milliMeters;
		}

		public static implicit operator double(LengthMeasure lengthMeasure)
		{
			return lengthMeasure.value;
		}

		public static implicit operator LengthMeasure(double milliMeters)
		{
			return new LengthMeasure(milliMeters);
		}

		public static LengthMeasure FromMillimeters(double milliMeters)
		{
			return new LengthMeasure(milliMeters);
		}

		public double ToDouble()
		{
			return this.value;
		}

		public override int GetHashCode()
		{
            return this.value.GetHashCode();
        }

		public override bool Equals(object obj)
		{
            return obj is LengthMeasure && Equals((LengthMeasure)obj);            
        }

		/// <summary>
		/// double.Equals treats NaN as equal to itself and 0.0 as equal to -0.0, and two measures
		/// follow the same rules.
		/// </summary>
		public bool Equals(LengthMeasure other)
		{
			return this.value.Equals(other.value);
		}

        /// <summary>
        /// For example, 12.5 becomes "12.5 mm", with the number formatted using the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} mm", this.value);
        }

        private readonly double value;
    }
}
