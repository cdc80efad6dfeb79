/*
 * Vector2 is a mutable point or vector with plain arithmetic, and UnitVector2 is a read-only
 * direction normalized when it is built. Vector2.TryGetNormalized goes through the UnitVector2
 * constructor, whose zero result stands for "no direction". GetNormalized turns that result into
 * an exception. Equality on both types compares each component exactly.
 */
using System;
using System.Globalization;

namespace Tekla.Common.Geometry
{
    /// <summary>A point or a free vector in 2D space.</summary>
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public static readonly Vector2 Zero = new Vector2(0, 0);
        public static readonly Vector2 UnitX = new Vector2(1, 0);
        public static readonly Vector2 MaxValue = new Vector2(double.MaxValue, double.MaxValue);

        public Vector2(double x, double y)
            : this()
        {
            // The this() call above must run first so the auto-properties can be assigned in a
            // struct constructor.
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double SquaredLength
        {
            // Large components can overflow this to infinity, as MaxValue does, while the
            // UnitVector2 constructor scales first to avoid that.
            get { return (X * X) + (Y * Y); }
        }

        public double Length
        {
            get { return Math.Sqrt(SquaredLength); }
        }

        /// <summary>Returns the direction of this vector; a zero or non-finite vector has none and throws.</summary>
        public UnitVector2 GetNormalized()
        {
            UnitVector2 result;
            if (!TryGetNormalized(out result))
            {
                throw new InvalidOperationException("A zero-length vector cannot be normalized.");
            }

            return result;
        }

        public bool TryGetNormalized(out UnitVector2 result)
        {
            result = new UnitVector2(X, Y);
            // The constructor gives zero for zero, infinite or NaN input, so a non-zero component
            // means success. The result is set either way.
            return result.X != 0 || result.Y != 0;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator -(Vector2 v)
        {
            return new Vector2(-v.X, -v.Y);
        }

        public static Vector2 operator *(Vector2 v, double s)
        {
            return new Vector2(v.X * s, v.Y * s);
        }

        public static Vector2 operator *(double s, Vector2 v)
        {
            return v * s;
        }

        public static Vector2 operator /(Vector2 v, double s)
        {
            return new Vector2(v.X / s, v.Y / s);
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            // This goes through double.Equals, so NaN components compare equal to NaN, unlike ==
            // on doubles.
            return a.Equals(b);
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Vector2 other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2 && Equals((Vector2)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(X.GetHashCode(), Y.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
        }
    }

    /// <summary>A direction in 2D space. The default value is the zero vector and means "no direction".</summary>
    [Serializable]
    public struct UnitVector2 : IEquatable<UnitVector2>
    {
        public static readonly UnitVector2 UnitX = new UnitVector2(1, 0);

        private readonly double x;
        private readonly double y;

        /// <summary>Normalizes the given components; a zero or non-finite vector gives the zero value.</summary>
        public UnitVector2(double x, double y)
        {
            // Dividing by the largest magnitude first keeps the squares from overflowing or
            // underflowing. Example: (3, 4) scales to (0.75, 1), whose length is 1.25, giving
            // (0.6, 0.8).
            var m = Math.Max(Math.Abs(x), Math.Abs(y));
            // NaN makes m NaN and fails this comparison, so NaN falls into the zero case together
            // with infinity.
            if (m > 0 && !double.IsInfinity(m))
            {
                x /= m;
                y /= m;
                var length = Math.Sqrt((x * x) + (y * y));
                this.x = x / length;
                this.y = y / length;
            }
            else
            {
                this.x = this.y = 0;
            }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public double Dot(Vector2 other)
        {
            return (x * other.X) + (y * other.Y);
        }

        /// <summary>The direction turned a quarter counterclockwise.</summary>
        public UnitVector2 Perpendicular()
        {
            // This goes through the constructor again, so the zero value stays zero.
            return new UnitVector2(-y, x);
        }

        public static implicit operator Vector2(UnitVector2 v)
        {
            // Widening to Vector2 lets a direction take part in Vector2 arithmetic.
            return new Vector2(v.x, v.y);
        }

        public static Vector2 operator *(UnitVector2 v, double s)
        {
            return new Vector2(v.x * s, v.y * s);
        }

        public static Vector2 operator *(double s, UnitVector2 v)
        {
            return v * s;
        }

        public bool Equals(UnitVector2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        public override bool Equals(object obj)
        {
            return obj is UnitVector2 && Equals((UnitVector2)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(x.GetHashCode(), y.GetHashCode());
        }

        public override string ToString()
        {
            // Uses the same invariant "(x, y)" format as Vector2.
            return ((Vector2)this).ToString();
        }
    }
}
