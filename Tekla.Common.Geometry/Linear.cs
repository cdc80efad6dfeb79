/*
 * Defines immutable value types for segments, rays, lines and planes. Segments keep both ends and
 * a direction, and they derive their centre and half-length on each read, so both constructors
 * agree on NegativeEnd and PositiveEnd. Plane3 supplies SignedDistanceTo, the distance that the
 * intersection code compares and interpolates. Equality compares every stored field exactly, with
 * no tolerance.
 */
using System;
using System.Globalization;

namespace Tekla.Common.Geometry
{
    /// <summary>
    /// A line segment: Origin (the centre) + t * Direction for t in [-Extent, Extent]; Extent is half the length.
    /// A zero-length segment is allowed; its direction is then UnitX unless given.
    /// </summary>
    [Serializable]
    public struct Segment3 : IEquatable<Segment3>
    {
        private readonly Vector3 negativeEnd;
        private readonly Vector3 positiveEnd;
        private readonly UnitVector3 direction;

        public Segment3(Vector3 negativeEnd, Vector3 positiveEnd)
        {
            this.negativeEnd = negativeEnd;
            this.positiveEnd = positiveEnd;
            // The direction points from NegativeEnd to PositiveEnd. When the difference cannot be
            // normalized, as with equal ends, UnitX stands in.
            if (!(positiveEnd - negativeEnd).TryGetNormalized(out direction))
            {
                direction = UnitVector3.UnitX;
            }
        }

        public Segment3(Vector3 origin, UnitVector3 direction, double extent)
        {
            // The ends lie at origin ± extent along the direction: origin (1, 0, 0), direction X
            // and extent 2 give (-1, 0, 0) and (3, 0, 0). The direction is kept as given, not
            // recomputed from the ends.
            negativeEnd = origin - (direction * extent);
            positiveEnd = origin + (direction * extent);
            this.direction = direction;
        }

        public Vector3 NegativeEnd
        {
            get { return negativeEnd; }
        }

        public Vector3 PositiveEnd
        {
            get { return positiveEnd; }
        }

        public Vector3 Origin
        {
            // Recomputed from the ends on every call rather than stored.
            get { return (negativeEnd + positiveEnd) / 2.0; }
        }

        public UnitVector3 Direction
        {
            get { return direction; }
        }

        public double Extent
        {
            // Half the end-to-end distance, so it is never negative and is 0 for equal ends.
            get { return (positiveEnd - negativeEnd).Length / 2.0; }
        }

        /// <summary>The point of the segment closest to <paramref name="point"/>.</summary>
        public Vector3 ProjectPoint(Vector3 point)
        {
            var origin = Origin;
            var extent = Extent;
            // t = direction · (point - origin) is clamped to [-extent, extent]. Example: for ends
            // (0, 0, 0) and (4, 0, 0), point (5, 1, 0) gives origin (2, 0, 0), and t = 3 clamps to
            // 2, giving (4, 0, 0). Point (1, 3, 0) gives t = -1 and (1, 0, 0).
            return origin + (direction * Math.Max(-extent, Math.Min(extent, direction.Dot(point - origin))));
        }

        public bool Equals(Segment3 other)
        {
            // The direction is compared too, so two zero-length segments at one point differ when
            // they were built with different directions.
            return negativeEnd.Equals(other.negativeEnd) && positiveEnd.Equals(other.positiveEnd) && direction.Equals(other.direction);
        }

        public override bool Equals(object obj)
        {
            return obj is Segment3 && Equals((Segment3)obj);
        }

        public override int GetHashCode()
        {
            // Only the ends are hashed; equal segments have equal ends, so equal values still hash
            // alike.
            return HashCodes.Combine(negativeEnd.GetHashCode(), positiveEnd.GetHashCode());
        }

        public override string ToString()
        {
            // Uses Vector3's own formatting for each end.
            return negativeEnd + " - " + positiveEnd;
        }
    }

    /// <summary>A 2D line segment: Origin (the centre) + t * Direction for t in [-Extent, Extent].</summary>
    [Serializable]
    public struct Segment2 : IEquatable<Segment2>
    {
        private readonly Vector2 negativeEnd;
        private readonly Vector2 positiveEnd;
        private readonly UnitVector2 direction;

        public Segment2(Vector2 negativeEnd, Vector2 positiveEnd)
        {
            this.negativeEnd = negativeEnd;
            this.positiveEnd = positiveEnd;
            // As in Segment3, equal ends fall back to UnitX.
            if (!(positiveEnd - negativeEnd).TryGetNormalized(out direction))
            {
                direction = UnitVector2.UnitX;
            }
        }

        public Segment2(Vector2 origin, UnitVector2 direction, double extent)
        {
            // NegativeEnd lies extent behind the origin along the direction, and PositiveEnd lies
            // extent ahead of it.
            negativeEnd = origin - (direction * extent);
            positiveEnd = origin + (direction * extent);
            this.direction = direction;
        }

        public Vector2 NegativeEnd
        {
            get { return negativeEnd; }
        }

        public Vector2 PositiveEnd
        {
            get { return positiveEnd; }
        }

        public Vector2 Origin
        {
            get { return (negativeEnd + positiveEnd) / 2.0; }
        }

        public UnitVector2 Direction
        {
            get { return direction; }
        }

        public double Extent
        {
            // Half the length, recomputed on each read.
            get { return (positiveEnd - negativeEnd).Length / 2.0; }
        }

        public bool Equals(Segment2 other)
        {
            // Includes the direction, as Segment3 does.
            return negativeEnd.Equals(other.negativeEnd) && positiveEnd.Equals(other.positiveEnd) && direction.Equals(other.direction);
        }

        public override bool Equals(object obj)
        {
            return obj is Segment2 && Equals((Segment2)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the ends only, which stays consistent with Equals.
            return HashCodes.Combine(negativeEnd.GetHashCode(), positiveEnd.GetHashCode());
        }

        public override string ToString()
        {
            return negativeEnd + " - " + positiveEnd;
        }
    }

    /// <summary>A half-line: Origin + t * Direction for t &gt;= 0.</summary>
    [Serializable]
    public struct Ray3 : IEquatable<Ray3>
    {
        private readonly Vector3 origin;
        private readonly UnitVector3 direction;

        public Ray3(Vector3 origin, UnitVector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 Origin
        {
            get { return origin; }
        }

        public UnitVector3 Direction
        {
            get { return direction; }
        }

        public bool Equals(Ray3 other)
        {
            return origin.Equals(other.origin) && direction.Equals(other.direction);
        }

        public override bool Equals(object obj)
        {
            return obj is Ray3 && Equals((Ray3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(origin.GetHashCode(), direction.GetHashCode());
        }

        public override string ToString()
        {
            return origin + " -> " + direction;
        }
    }

    /// <summary>An infinite line: Origin + t * Direction.</summary>
    [Serializable]
    public struct Line3 : IEquatable<Line3>
    {
        private readonly Vector3 origin;
        private readonly UnitVector3 direction;

        public Line3(Vector3 origin, UnitVector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 Origin
        {
            get { return origin; }
        }

        public UnitVector3 Direction
        {
            get { return direction; }
        }

        public bool Equals(Line3 other)
        {
            // The comparison is exact, so the same line given with another origin on it or the
            // opposite direction is not equal.
            return origin.Equals(other.origin) && direction.Equals(other.direction);
        }

        public override bool Equals(object obj)
        {
            return obj is Line3 && Equals((Line3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(origin.GetHashCode(), direction.GetHashCode());
        }

        public override string ToString()
        {
            return origin + " <-> " + direction;
        }
    }

    /// <summary>The plane of points x with Normal · x = Constant; Normal points to the positive side.</summary>
    [Serializable]
    public struct Plane3 : IEquatable<Plane3>
    {
        private readonly UnitVector3 normal;
        private readonly double constant;

        public Plane3(UnitVector3 normal, double constant)
        {
            this.normal = normal;
            this.constant = constant;
        }

        /// <summary>
        /// The constant is the normal's dot product with the point, so the point satisfies the
        /// plane equation.
        /// </summary>
        public Plane3(UnitVector3 normal, Vector3 point)
            : this(normal, normal.Dot(point))
        {
        }

        /// <summary>The plane through three points, its normal by the right-hand rule; throws for collinear points.</summary>
        public Plane3(Vector3 p0, Vector3 p1, Vector3 p2)
            : this((p1 - p0).Cross(p2 - p0).GetNormalized(), p0)
        {
        }

        public UnitVector3 Normal
        {
            get { return normal; }
        }

        public double Constant
        {
            get { return constant; }
        }

        internal double SignedDistanceTo(Vector3 point)
        {
            // With a unit normal this is the true distance, positive on the normal's side.
            // Example: normal Z, constant 2 and point (0, 0, 5) give 3.
            return normal.Dot(point) - constant;
        }

        public bool Equals(Plane3 other)
        {
            // The comparison is exact, so the same plane written with a flipped normal and a
            // negated constant is not equal.
            return normal.Equals(other.normal) && constant.Equals(other.constant);
        }

        public override bool Equals(object obj)
        {
            return obj is Plane3 && Equals((Plane3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(normal.GetHashCode(), constant.GetHashCode());
        }

        public override string ToString()
        {
            // The invariant culture keeps the decimal separator fixed whatever the thread's
            // culture is.
            return normal + " · x = " + constant.ToString(CultureInfo.InvariantCulture);
        }
    }
}
