using System;

namespace Tekla.Common.Geometry
{
    public static class DistanceVector3
    {
        public static double DistanceTo(this Vector3 point, Vector3 other)
        {
            return (other - point).Length;
        }

        public static double DistanceTo(this Vector3 point, Rectangle3 rectangle)
        {
            return (Closest.OnRectangle(rectangle, point) - point).Length;
        }
    }

    /// <summary>Distances from a ray; shortest segments run from the ray (NegativeEnd) to the other object (PositiveEnd).</summary>
    public static class DistanceRay3
    {
        public static double DistanceTo(this Ray3 ray, Vector3 point)
        {
            return ShortestSegmentTo(ray, point).Extent * 2.0;
        }

        public static double DistanceTo(this Ray3 ray, Segment3 segment)
        {
            return ShortestSegmentTo(ray, segment).Extent * 2.0;
        }

        public static double DistanceTo(this Ray3 ray, Arc3 arc)
        {
            return ShortestSegmentTo(ray, arc).Extent * 2.0;
        }

        public static Segment3 ShortestSegmentTo(this Ray3 ray, Vector3 point)
        {
            return new Segment3(Closest.OnRay(ray, point), point);
        }

        public static Segment3 ShortestSegmentTo(this Ray3 ray, Segment3 segment)
        {
            double s, t;
            Closest.Parameters(ray.Origin, ray.Direction, 0, double.PositiveInfinity, segment.Origin, segment.Direction, -segment.Extent, segment.Extent, out s, out t);
            return new Segment3(ray.Origin + (ray.Direction * s), segment.Origin + (segment.Direction * t));
        }

        public static Segment3 ShortestSegmentTo(this Ray3 ray, Arc3 arc)
        {
            var onArc = arc.PointAt(Closest.ArcFraction(arc, p => (Closest.OnRay(ray, p) - p).SquaredLength));
            return new Segment3(Closest.OnRay(ray, onArc), onArc);
        }

        /// <summary>The point of the ray closest to the segment.</summary>
        public static Vector3 ClosestPointTo(this Ray3 ray, Segment3 segment)
        {
            return ShortestSegmentTo(ray, segment).NegativeEnd;
        }
    }

    public static class DistanceSegment3
    {
        /// <summary>The point of the segment closest to the ray.</summary>
        public static Vector3 ClosestPointTo(this Segment3 segment, Ray3 ray)
        {
            return DistanceRay3.ShortestSegmentTo(ray, segment).PositiveEnd;
        }

        public static Vector3 ClosestPointTo(this Segment3 segment, Vector3 point)
        {
            return segment.ProjectPoint(point);
        }

        /// <summary>The shortest segment from the first segment (NegativeEnd) to the second (PositiveEnd).</summary>
        public static Segment3 ShortestSegmentTo(this Segment3 segment, Segment3 other)
        {
            double s, t;
            Closest.Parameters(segment.Origin, segment.Direction, -segment.Extent, segment.Extent, other.Origin, other.Direction, -other.Extent, other.Extent, out s, out t);
            return new Segment3(segment.Origin + (segment.Direction * s), other.Origin + (other.Direction * t));
        }

        public static double DistanceTo(this Segment3 segment, Segment3 other)
        {
            return ShortestSegmentTo(segment, other).Extent * 2.0;
        }
    }

    public static class DistanceRectangle3
    {
        /// <summary>The point of the rectangle closest to the ray.</summary>
        public static Vector3 ClosestPointTo(this Rectangle3 rectangle, Ray3 ray)
        {
            // The ray crossing the rectangle gives distance zero.
            var normal = rectangle.Axis0.Cross(rectangle.Axis1);
            var denominator = normal.Dot(ray.Direction);
            if (Math.Abs(denominator) > Closest.Epsilon)
            {
                var t = normal.Dot(rectangle.Center - ray.Origin) / denominator;
                var hit = ray.Origin + (ray.Direction * t);
                var local = hit - rectangle.Center;
                if (t >= 0 && Math.Abs(rectangle.Axis0.Dot(local)) <= rectangle.Extent0 && Math.Abs(rectangle.Axis1.Dot(local)) <= rectangle.Extent1)
                {
                    return hit;
                }
            }

            // Otherwise the closest pair lies at the ray origin or on an edge of the rectangle.
            var best = Closest.OnRectangle(rectangle, ray.Origin);
            var bestDistance = (best - ray.Origin).SquaredLength;
            var a = rectangle.Axis0 * rectangle.Extent0;
            var b = rectangle.Axis1 * rectangle.Extent1;
            var c = rectangle.Center;
            foreach (var edge in new[] { new Segment3(c - a - b, c + a - b), new Segment3(c + a - b, c + a + b), new Segment3(c + a + b, c - a + b), new Segment3(c - a + b, c - a - b) })
            {
                var shortest = DistanceRay3.ShortestSegmentTo(ray, edge);
                var distance = (shortest.PositiveEnd - shortest.NegativeEnd).SquaredLength;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = shortest.PositiveEnd;
                }
            }

            return best;
        }
    }

    public static class DistanceLine3
    {
        public static Vector3 ClosestPointTo(this Line3 line, Vector3 point)
        {
            return line.Origin + (line.Direction * line.Direction.Dot(point - line.Origin));
        }
    }

    public static class DistancePlane3
    {
        public static Vector3 ClosestPointTo(this Plane3 plane, Vector3 point)
        {
            return point - (plane.Normal * plane.SignedDistanceTo(point));
        }

        /// <summary>The segment from the foot of the point on the plane (NegativeEnd) to the point (PositiveEnd).</summary>
        public static Segment3 ShortestSegmentTo(this Plane3 plane, Vector3 point)
        {
            return new Segment3(ClosestPointTo(plane, point), point);
        }
    }

    public static class DistanceArc3
    {
        /// <summary>The point of the arc closest to the ray.</summary>
        public static Vector3 ClosestPointTo(this Arc3 arc, Ray3 ray)
        {
            return DistanceRay3.ShortestSegmentTo(ray, arc).PositiveEnd;
        }
    }

    internal static class Closest
    {
        internal const double Epsilon = 1e-12;

        internal static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        internal static Vector3 OnRay(Ray3 ray, Vector3 point)
        {
            return ray.Origin + (ray.Direction * Math.Max(0, ray.Direction.Dot(point - ray.Origin)));
        }

        internal static Vector3 OnRectangle(Rectangle3 rectangle, Vector3 point)
        {
            var d = point - rectangle.Center;
            return rectangle.Center
                + (rectangle.Axis0 * Clamp(rectangle.Axis0.Dot(d), -rectangle.Extent0, rectangle.Extent0))
                + (rectangle.Axis1 * Clamp(rectangle.Axis1.Dot(d), -rectangle.Extent1, rectangle.Extent1));
        }

        /// <summary>
        /// Parameters of the closest points of p + s * d (s in [s0, s1]) and q + t * e (t in [t0, t1]): the free
        /// minimum is clamped on the first, the second follows, and when that is clamped the first is found again.
        /// </summary>
        internal static void Parameters(Vector3 p, Vector3 d, double s0, double s1, Vector3 q, Vector3 e, double t0, double t1, out double s, out double t)
        {
            var r = p - q;
            double a = d.Dot(d), b = d.Dot(e), c = d.Dot(r), ee = e.Dot(e), f = e.Dot(r);
            if (ee <= Epsilon)
            {
                t = Clamp(0, t0, t1);
                s = Clamp(a > Epsilon ? ((b * t) - c) / a : 0, s0, s1);
                return;
            }

            var denominator = (a * ee) - (b * b);
            s = Clamp(denominator > Epsilon ? ((b * f) - (c * ee)) / denominator : 0, s0, s1);
            var free = ((b * s) + f) / ee;
            t = Clamp(free, t0, t1);
            if (t != free && a > Epsilon)
            {
                s = Clamp(((b * t) - c) / a, s0, s1);
            }
        }

        /// <summary>The fraction (0..1) along the arc where the given squared distance is least.</summary>
        internal static double ArcFraction(Arc3 arc, Func<Vector3, double> distance)
        {
            // Samples at most 5 degrees apart find the nearest stretch, which is then narrowed down.
            var count = Math.Max(8, (int)Math.Ceiling(Math.Abs(arc.DeltaAngle.Degrees) / 5.0));
            var best = 0;
            var bestDistance = double.MaxValue;
            for (var i = 0; i <= count; i++)
            {
                var value = distance(arc.PointAt((double)i / count));
                if (value < bestDistance)
                {
                    bestDistance = value;
                    best = i;
                }
            }

            double low = Math.Max(0, best - 1.0) / count, high = Math.Min(count, best + 1.0) / count;
            for (var i = 0; i < 60; i++)
            {
                double m1 = low + ((high - low) / 3), m2 = high - ((high - low) / 3);
                if (distance(arc.PointAt(m1)) < distance(arc.PointAt(m2)))
                {
                    high = m2;
                }
                else
                {
                    low = m1;
                }
            }

            var fraction = (low + high) / 2;
            return distance(arc.PointAt(fraction)) <= bestDistance ? fraction : (double)best / count;
        }
    }
}
