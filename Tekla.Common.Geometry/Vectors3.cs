/*
 * Double-precision 3D vectors, unit directions and homogeneous 4D vectors, as value types with
 * component-wise arithmetic, exact equality and invariant-culture text. Vector3 is mutable through
 * its properties, while UnitVector3 and Vector4 keep readonly fields and return new values from
 * every operation. Normalization runs from Vector3.TryGetNormalized into the UnitVector3
 * constructor, which yields the zero value for input with no direction; GetNormalized and
 * UnitCross turn that zero into an exception. UnitVector3 widens implicitly to Vector3, and all
 * three types hash through HashCodes.Combine.
 */
using System;
using System.Globalization;

namespace Tekla.Common.Geometry
{
    /// <summary>A point or a free vector in 3D space.</summary>
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        /// <summary>
        /// These static readonly fields hold a mutable struct, so copying one into a local and
        /// setting X changes only the copy, never the shared value.
        /// </summary>
        public static readonly Vector3 Zero = new Vector3(0, 0, 0);
        public static readonly Vector3 UnitX = new Vector3(1, 0, 0);
        public static readonly Vector3 UnitY = new Vector3(0, 1, 0);
        public static readonly Vector3 UnitZ = new Vector3(0, 0, 1);
        /// <summary>
        /// Every component is double.MaxValue, so SquaredLength and Length overflow to infinity.
        /// TryGetNormalized still succeeds, because UnitVector3 scales by the largest component
        /// first, giving about (0.577, 0.577, 0.577).
        /// </summary>
        public static readonly Vector3 MaxValue = new Vector3(double.MaxValue, double.MaxValue, double.MaxValue);

        /// <summary>
        /// Chaining to this() zero-initialises the struct so that the auto-property setters may run
        /// in the body.
        /// </summary>
        public Vector3(double x, double y, double z)
            : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Index 0 is X, 1 is Y and 2 is Z; any other index throws ArgumentOutOfRangeException.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
        }

        public double SquaredLength
        {
            // Skips the square root, so comparing squared lengths is cheaper than comparing
            // Length: (3, 4, 0) gives 25 here and 5 from Length. Components beyond about 1.3e154
            // overflow to infinity here.
            get { return (X * X) + (Y * Y) + (Z * Z); }
        }

        public double Length
        {
            get { return Math.Sqrt(SquaredLength); }
        }

        public double Dot(Vector3 other)
        {
            return (X * other.X) + (Y * other.Y) + (Z * other.Z);
        }

        public Vector3 Cross(Vector3 other)
        {
            // Right-handed cross product: UnitX.Cross(UnitY) gives (0*0 - 0*1, 0*0 - 1*0, 1*1 -
            // 0*0) = (0, 0, 1). Swapping the operands flips the sign.
            return new Vector3((Y * other.Z) - (Z * other.Y), (Z * other.X) - (X * other.Z), (X * other.Y) - (Y * other.X));
        }

        /// <summary>The normalized cross product; throws for parallel vectors.</summary>
        public UnitVector3 UnitCross(Vector3 other)
        {
            // Parallel or zero operands give a zero cross product, and GetNormalized rejects that
            // with InvalidOperationException.
            return Cross(other).GetNormalized();
        }

        /// <summary>Returns the direction of this vector; a zero or non-finite vector has none and throws.</summary>
        public UnitVector3 GetNormalized()
        {
            UnitVector3 result;
            if (!TryGetNormalized(out result))
            {
                throw new InvalidOperationException("A zero-length vector cannot be normalized.");
            }

            return result;
        }

        public bool TryGetNormalized(out UnitVector3 result)
        {
            // The UnitVector3 constructor does the normalizing. Its zero result marks no
            // direction, which covers the zero vector, NaN and any infinite component. When the
            // method returns false, result still holds that zero value.
            result = new UnitVector3(X, Y, Z);
            return result.X != 0 || result.Y != 0 || result.Z != 0;
        }

        /// <summary>
        /// Works per component, so the result need not equal either input: Min((1, 5, 2), (3, 0,
        /// 2)) is (1, 0, 2).
        /// </summary>
        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator -(Vector3 v)
        {
            return new Vector3(-v.X, -v.Y, -v.Z);
        }

        public static Vector3 operator *(Vector3 v, double s)
        {
            return new Vector3(v.X * s, v.Y * s, v.Z * s);
        }

        public static Vector3 operator *(double s, Vector3 v)
        {
            return v * s;
        }

        /// <summary>
        /// This is floating-point division, so dividing by zero gives infinities or NaN rather than
        /// an exception.
        /// </summary>
        public static Vector3 operator /(Vector3 v, double s)
        {
            return new Vector3(v.X / s, v.Y / s, v.Z / s);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vector3 other)
        {
            // The comparison is exact, with no tolerance, so values that differ only by rounding
            // are unequal. double.Equals counts NaN as equal to NaN, so two vectors holding NaN
            // compare equal here.
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && Equals((Vector3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(X.GetHashCode(), Y.GetHashCode(), Z.GetHashCode());
        }

        public override string ToString()
        {
            // The invariant culture keeps '.' as the decimal separator whatever the thread
            // culture, giving text such as (1.5, 0, -2).
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
        }
    }

    /// <summary>A direction in 3D space. The default value is the zero vector and means "no direction".</summary>
    [Serializable]
    public struct UnitVector3 : IEquatable<UnitVector3>
    {
        public static readonly UnitVector3 UnitX = new UnitVector3(1, 0, 0);
        public static readonly UnitVector3 UnitY = new UnitVector3(0, 1, 0);
        public static readonly UnitVector3 UnitZ = new UnitVector3(0, 0, 1);

        private readonly double x;
        private readonly double y;
        private readonly double z;

        /// <summary>Normalizes the given components; a zero or non-finite vector gives the zero value.</summary>
        public UnitVector3(double x, double y, double z)
        {
            // Scaling by the largest component first keeps huge or tiny inputs from overflowing.
            var m = Math.Max(Math.Abs(x), Math.Max(Math.Abs(y), Math.Abs(z)));
            // m > 0 is false for zero and for NaN, and infinity is excluded, so only finite,
            // non-zero input is normalized. For (3, 0, 4), m is 4, the scaled vector is (0.75, 0,
            // 1) with length 1.25, and the result is (0.6, 0, 0.8).
            if (m > 0 && !double.IsInfinity(m))
            {
                x /= m;
                y /= m;
                z /= m;
                var length = Math.Sqrt((x * x) + (y * y) + (z * z));
                this.x = x / length;
                this.y = y / length;
                this.z = z / length;
            }
            else
            {
                this.x = this.y = this.z = 0;
            }
        }

        /// <summary>
        /// Stores the components as given and skips normalization. Negation uses it because
        /// flipping signs keeps a unit vector's length.
        /// </summary>
        private UnitVector3(double x, double y, double z, bool exact)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public double Dot(Vector3 other)
        {
            return (x * other.X) + (y * other.Y) + (z * other.Z);
        }

        public Vector3 Cross(Vector3 other)
        {
            // The result is not normalized: its length is the other vector's length times the sine
            // of the angle between the two.
            return ((Vector3)this).Cross(other);
        }

        /// <summary>The normalized cross product; throws for parallel directions.</summary>
        public UnitVector3 UnitCross(Vector3 other)
        {
            return Cross(other).GetNormalized();
        }

        /// <summary>
        /// Copies the components, so a direction can be passed to any Vector3 parameter; Cross and
        /// ToString rely on this.
        /// </summary>
        public static implicit operator Vector3(UnitVector3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static UnitVector3 operator -(UnitVector3 v)
        {
            // Negating the zero value gives zero again, so "no direction" survives negation.
            return new UnitVector3(-v.x, -v.y, -v.z, true);
        }

        /// <summary>
        /// Returns Vector3 because scaling by anything other than ±1 changes the unit length.
        /// </summary>
        public static Vector3 operator *(UnitVector3 v, double s)
        {
            return new Vector3(v.x * s, v.y * s, v.z * s);
        }

        public static Vector3 operator *(double s, UnitVector3 v)
        {
            return v * s;
        }

        public static bool operator ==(UnitVector3 a, UnitVector3 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(UnitVector3 a, UnitVector3 b)
        {
            return !a.Equals(b);
        }

        public bool Equals(UnitVector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        public override bool Equals(object obj)
        {
            return obj is UnitVector3 && Equals((UnitVector3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(x.GetHashCode(), y.GetHashCode(), z.GetHashCode());
        }

        public override string ToString()
        {
            return ((Vector3)this).ToString();
        }
    }

    /// <summary>A homogeneous 4D vector.</summary>
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        private readonly double x;
        private readonly double y;
        private readonly double z;
        private readonly double w;

        public Vector4(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Z
        {
            get { return z; }
        }

        public double W
        {
            get { return w; }
        }

        internal double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    case 3: return w;
                    default: throw new ArgumentOutOfRangeException("index");
                }
            }
        }

        /// <summary>
        /// Returns a copy with one component replaced. An index outside 0..3 returns an unchanged
        /// copy, whereas the indexer throws for it.
        /// </summary>
        internal Vector4 With(int index, double value)
        {
            return new Vector4(index == 0 ? value : x, index == 1 ? value : y, index == 2 ? value : z, index == 3 ? value : w);
        }

        internal Vector4 Plus(Vector4 v)
        {
            return new Vector4(x + v.x, y + v.y, z + v.z, w + v.w);
        }

        internal Vector4 Times(double s)
        {
            return new Vector4(x * s, y * s, z * s, w * s);
        }

        public bool Equals(Vector4 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector4 && Equals((Vector4)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(x.GetHashCode(), y.GetHashCode(), z.GetHashCode(), w.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", x, y, z, w);
        }
    }

    internal static class HashCodes
    {
        /// <summary>
        /// The combination depends on order: start at 17 and fold in each hash as hash * 31 + h.
        /// For (1, 2) this gives 17 * 31 + 1 = 528, then 528 * 31 + 2 = 16370; (2, 1) gives 16400.
        /// </summary>
        internal static int Combine(params int[] hashes)
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                int hash = 17;
                foreach (var h in hashes)
                {
                    hash = (hash * 31) + h;
                }

                return hash;
            }
        }
    }
}
