/*
 * Wraps a double in radians as a value type that converts to and from degrees, and compares and
 * hashes by the exact stored value.
 */
using System;
using System.Globalization;

namespace Tekla.Common.Geometry
{
    /// <summary>A plane angle, held in radians.</summary>
    [Serializable]
    public struct Angle : IEquatable<Angle>
    {
        private readonly double radians;

        private Angle(double radians)
        {
            this.radians = radians;
        }

        public double Radians
        {
            get { return radians; }
        }

        public double Degrees
        {
            // For example, Math.PI / 2 radians reads as about 90 degrees.
            get { return radians * 180.0 / Math.PI; }
        }

        public double Tan
        {
            get { return Math.Tan(radians); }
        }

        public static Angle FromRadians(double radians)
        {
            return new Angle(radians);
        }

        public static Angle FromDegrees(double degrees)
        {
            return new Angle(degrees * Math.PI / 180.0);
        }

        public static Angle operator +(Angle a, Angle b)
        {
            return new Angle(a.radians + b.radians);
        }

        /// <summary>
        /// Only the scalar-first form exists, so 2 * a compiles and a * 2 does not.
        /// </summary>
        public static Angle operator *(double s, Angle a)
        {
            return new Angle(s * a.radians);
        }

        public static Angle operator /(Angle a, double s)
        {
            return new Angle(a.radians / s);
        }

        public bool Equals(Angle other)
        {
            // double.Equals compares exactly, so angles reached through different rounding are
            // unequal, while NaN equals NaN, in line with GetHashCode.
            return radians.Equals(other.radians);
        }

        public override bool Equals(object obj)
        {
            return obj is Angle && Equals((Angle)obj);
        }

        public override int GetHashCode()
        {
            return radians.GetHashCode();
        }

        public override string ToString()
        {
            // The invariant culture keeps a period as the decimal mark, whatever the user's
            // locale.
            return Degrees.ToString(CultureInfo.InvariantCulture) + "°";
        }
    }
}
