using System;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary> Represents a position vector with as lengths instead of doubles. </summary>
    public struct PositionVector : IEquatable<PositionVector>
    {
        /// <summary>
        /// Origin of the coordinate system.
        /// </summary>
        public static readonly PositionVector Zero = new PositionVector(0, 0, 0);

        /// <summary>Internal representation.</summary>
        private readonly Vector3 value;

        /// <summary> Constructs a position vector from a Vector3.</summary>
        /// <param name="value">Vector3 containing X, Y and Z coordinytes. </param>
        public PositionVector(Vector3 value)
        {
            this.value = value;
        }

        /// <summary> Constructs a new position vector. </summary>
        /// <param name="x"> X coordinate . </param>
        /// <param name="y"> Y coordinate . </param>
        /// <param name="z"> Z coordinate . </param>
        public PositionVector(double x, double y, double z)
        {
            value = new Vector3(x, y, z);
        }

        /// <summary>
        /// Coordinates are returned wrapped as LengthMeasure. The stored Vector3 keeps plain
        /// doubles.
        /// </summary>
        public LengthMeasure X
        {
            get { return new LengthMeasure(value.X); }
        }

        public LengthMeasure Y
        {
            get { return new LengthMeasure(value.Y); }
        }

        public LengthMeasure Z
        {
            get { return new LengthMeasure(value.Z); }
        }

        /// <summary>
        /// Conversion is only to Vector3. Going back needs the constructor.
        /// </summary>
        public static implicit operator Vector3(PositionVector positionVector)
        {
            return positionVector.value;
        }

        public Vector3 ToVector3()
        {
            return value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        /// <summary>
        /// Equality and hashing both come from the wrapped Vector3, so they stay consistent with
        /// each other.
        /// </summary>
        public bool Equals(PositionVector other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is PositionVector && Equals((PositionVector) obj);
        }
    }
}
