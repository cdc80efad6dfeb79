using System;
using System.Diagnostics;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary> Represents a unit vector </summary>
    [DebuggerDisplay(@"{value.X} {value.Y} {value.Z}")]
    public struct UnitVector : IEquatable<UnitVector>
    {
        /// <summary>
        /// Axis unit vectors along X, Y and Z.
        /// </summary>
        public static readonly UnitVector UnitX = new UnitVector(1, 0, 0);
        public static readonly UnitVector UnitY = new UnitVector(0, 1, 0);
        public static readonly UnitVector UnitZ = new UnitVector(0, 0, 1);

        /// <summary>Internal representation.</summary>
        private readonly UnitVector3 value;

        /// <summary> Constructs a unit vector from a UnitVector3.</summary>
        /// <param name="value">UnitVector3 containing X, Y and Z coordinytes. </param>
        public UnitVector(UnitVector3 value)
        {
            this.value = value;
        }

        /// <summary> Constructs a new unit vector. </summary>
        /// <param name="x"> X coordinate . </param>
        /// <param name="y"> Y coordinate . </param>
        /// <param name="z"> Z coordinate . </param>
        public UnitVector(double x, double y, double z)
        {
            value = new UnitVector3(x, y, z);
        }

        /// <summary>
        /// Components are plain doubles. PositionVector returns LengthMeasure instead, because a
        /// unit vector's components have no length.
        /// </summary>
        public double X
        {
            get { return value.X; }
        }

        public double Y
        {
            get { return value.Y; }
        }

        public double Z
        {
            get { return value.Z; }
        }

        /// <summary>
        /// Conversion is only to UnitVector3.
        /// </summary>
        public static implicit operator UnitVector3(UnitVector unitVector)
        {
            return unitVector.value;
        }

        /// <summary>
        /// Returns the wrapped UnitVector3, the same value as the implicit conversion.
        /// </summary>
        public UnitVector3 ToVector3()
        {
            return value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is UnitVector && Equals((UnitVector) obj);
        }

        public bool Equals(UnitVector other)
        {
            return value.Equals(other.value);
        }
    }
}
