/*
 * Wraps a volume in cubic millimeters as a double-backed value that converts implicitly to and
 * from double and prints with an mm^3 suffix.
 */
using System;
using System.Diagnostics;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Immutable struct, with implicit casting to and from double for convenience.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{value} mm^3")]
    public struct VolumeMeasure
    {
        /// <summary>Value stored in millimeters cubed.</summary>
        private readonly double value;

        public VolumeMeasure(double milliMetersCubed)
        {
            value = milliMetersCubed;
        }

        public static implicit operator double(VolumeMeasure volumeMeasure)
        {
            return volumeMeasure.value;
        }

        /// <summary>
        /// Lets a plain double such as 125.0 be assigned directly to a VolumeMeasure, where it is
        /// read as 125 cubic millimeters.
        /// </summary>
        public static implicit operator VolumeMeasure(double milliMetersCubed)
        {
            return new VolumeMeasure(milliMetersCubed);
        }

        public double ToDouble()
        {
            // Returning this goes through the implicit conversion to double defined above.
            return this;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is VolumeMeasure && Equals((VolumeMeasure) obj);
        }

        /// <summary>
        /// This uses double.Equals, so NaN equals NaN here.
        /// </summary>
        public bool Equals(VolumeMeasure other)
        {
            return value.Equals(other.value);
        }

        public override string ToString()
        {
            return string.Format("{0} mm^3", value);
        }
    }
}
