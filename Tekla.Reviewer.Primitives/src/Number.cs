using System;
using System.Runtime.InteropServices;

namespace Tekla.Reviewer.Primitives
{
    public static class Number
    {
        /// <summary>
        /// Compares the double value with another double value with proper calculation of error.
        /// With no allowedErrorInUnitsInLastPlace the values will only match if they are exactly the same.
        /// A value of 5 allows some error. 
        /// A value of 100 or above will likely match anything that is close.
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <param name="allowedErrorInUnitsInLastPlace">The allowed error in units in last place.</param>
        public static bool Near(this double value1, double value2, int allowedErrorInUnitsInLastPlace = 10)
        {
            // Negative doubles are remapped so the bit patterns order like the values; -0.0 and
            // +0.0 both become 0 and compare equal.
            long bits1 = new DoubleBits(value1).Bits;
            if (bits1 < 0)
                bits1 = long.MinValue - bits1;

            long bits2 = new DoubleBits(value2).Bits;
            if (bits2 < 0)
                bits2 = long.MinValue - bits2;

            // The test is strict, so a tolerance of 0 or 1 only matches identical bit patterns,
            // and 2 allows a one-step difference.
            return bits1 == bits2 || Math.Abs(bits1 - bits2) < allowedErrorInUnitsInLastPlace;
        }

        /// <summary>
        /// Both fields share offset 0, so reading Bits gives the raw IEEE 754 pattern of Value
        /// without conversion.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DoubleBits
        {
            [FieldOffset(0)]
            public double Value;

            [FieldOffset(0)]
            public long Bits;

            public DoubleBits(double value)
                : this()
            {
                Value = value;
            }
        }
    }
}
