/*
 * Answers plane queries for lines, rays, segments, triangles and boxes, as extension methods so
 * either object can start the call. Lines and rays share Parameter, which solves for where a point
 * moving along the direction reaches the plane. Segments and triangles instead interpolate between
 * the signed distances of their ends. The Ray3 and Segment3 classes only forward to the plane
 * versions. Parallel tests allow Closest.Epsilon, while "lies in the plane" tests compare a
 * distance with exactly zero.
 */
using System;
using System.Collections.Generic;

namespace Tekla.Common.Geometry
{
    /// <summary>
    /// Plane intersections. IntersectionWith gives the single common point or line, and null when there is none
    /// or when the other object lies in the plane; Intersects tells whether any point is shared.
    /// </summary>
    public static class IntersectionPlane3
    {
        public static Vector3? IntersectionWith(this Plane3 plane, Line3 line)
        {
            // Null here means the line runs parallel to the plane, whether off it or within it, so
            // neither case gives a point.
            var t = Parameter(plane, line.Origin, line.Direction);
            return t.HasValue ? line.Origin + (line.Direction * t.Value) : (Vector3?)null;
        }

        public static Vector3? IntersectionWith(this Plane3 plane, Ray3 ray)
        {
            var t = Parameter(plane, ray.Origin, ray.Direction);
            // A null t makes the lifted comparison false, and a negative t puts the plane behind
            // the origin; both return null.
            return t >= 0 ? ray.Origin + (ray.Direction * t.Value) : (Vector3?)null;
        }

        public static Vector3? IntersectionWith(this Plane3 plane, Segment3 segment)
        {
            var d0 = plane.SignedDistanceTo(segment.NegativeEnd);
            var d1 = plane.SignedDistanceTo(segment.PositiveEnd);
            // Ends strictly on one side miss the plane. Equal distances mean the segment runs
            // parallel, including when it lies in the plane. An end at distance zero still passes,
            // and that end itself is returned.
            if ((d0 > 0 && d1 > 0) || (d0 < 0 && d1 < 0) || d0 == d1)
            {
                return null;
            }

            // The fraction d0 / (d0 - d1) is where the distance falls to zero: d0 = 2 and d1 = -6
            // give 0.25, a quarter of the way from NegativeEnd.
            return segment.NegativeEnd + ((segment.PositiveEnd - segment.NegativeEnd) * (d0 / (d0 - d1)));
        }

        public static Line3? IntersectionWith(this Plane3 plane, Plane3 other)
        {
            var dot = plane.Normal.Dot(other.Normal);
            // Normals this close to parallel or opposite mean the planes are parallel or the same,
            // with no single common line.
            if (Math.Abs(dot) >= 1 - Closest.Epsilon)
            {
                return null;
            }

            // The origin is the point of the line in the span of both normals.
            var inverse = 1.0 / (1.0 - (dot * dot));
            // The origin is solved as c0 * n0 + c1 * n1 so that it meets both plane equations.
            // Example: normals Z and X with constants 2 and 3 give dot 0 and origin (3, 0, 2).
            var c0 = (plane.Constant - (dot * other.Constant)) * inverse;
            var c1 = (other.Constant - (dot * plane.Constant)) * inverse;
            return new Line3((plane.Normal * c0) + (other.Normal * c1), plane.Normal.UnitCross(other.Normal));
        }

        public static bool Intersects(this Plane3 plane, Line3 line)
        {
            // The exact-zero check admits a line lying in the plane, which Parameter rejects as
            // parallel.
            return Parameter(plane, line.Origin, line.Direction).HasValue || plane.SignedDistanceTo(line.Origin) == 0;
        }

        public static bool Intersects(this Plane3 plane, Ray3 ray)
        {
            // As for the line, but only forward crossings count, unless the origin is on the
            // plane.
            return Parameter(plane, ray.Origin, ray.Direction) >= 0 || plane.SignedDistanceTo(ray.Origin) == 0;
        }

        /// <summary>True when the segment crosses or touches the plane.</summary>
        public static bool Intersects(this Plane3 plane, Segment3 segment)
        {
            // The product is at most zero when the ends are on opposite sides or one touches.
            // Unlike IntersectionWith, this also holds for a segment lying in the plane.
            return plane.SignedDistanceTo(segment.NegativeEnd) * plane.SignedDistanceTo(segment.PositiveEnd) <= 0;
        }

        private static double? Parameter(Plane3 plane, Vector3 origin, UnitVector3 direction)
        {
            var denominator = plane.Normal.Dot(direction);
            // From Normal · (origin + t * direction) = Constant follows t = -distance / (Normal ·
            // direction). A direction within Epsilon of parallel to the plane gives null.
            return Math.Abs(denominator) > Closest.Epsilon ? -plane.SignedDistanceTo(origin) / denominator : (double?)null;
        }
    }

    public static class IntersectionRay3
    {
        public static Vector3? IntersectionWith(this Ray3 ray, Plane3 plane)
        {
            // Forwards to the plane version, so the argument order does not change the result.
            return plane.IntersectionWith(ray);
        }
    }

    public static class IntersectionSegment3
    {
        public static Vector3? IntersectionWith(this Segment3 segment, Plane3 plane)
        {
            return plane.IntersectionWith(segment);
        }
    }

    public static class IntersectionTriangle3
    {
        /// <summary>The segment where the plane cuts the triangle; null when it misses, only touches a corner, or holds the triangle.</summary>
        public static Segment3? IntersectionWith(this Triangle3 triangle, Plane3 plane)
        {
            var vertices = new[] { triangle.V0, triangle.V1, triangle.V2 };
            var distances = new double[3];
            for (var i = 0; i < 3; i++)
            {
                // The signs of these distances sort the vertices onto the sides of the plane.
                distances[i] = plane.SignedDistanceTo(vertices[i]);
            }

            var points = new List<Vector3>(3);
            for (var i = 0; i < 3; i++)
            {
                var j = (i + 1) % 3;
                // Each edge runs from vertex i to the next. A vertex on the plane is added once,
                // when i reaches it. A crossing is added only when both ends are strictly on
                // opposite sides, so no point is counted twice.
                if (distances[i] == 0)
                {
                    points.Add(vertices[i]);
                }
                else if ((distances[i] > 0 && distances[j] < 0) || (distances[i] < 0 && distances[j] > 0))
                {
                    points.Add(vertices[i] + ((vertices[j] - vertices[i]) * (distances[i] / (distances[i] - distances[j]))));
                }
            }

            // Distances (1, -1, -1) give two edge crossings and a segment. (0, 1, 1) give one
            // corner and (0, 0, 0) give three, both null. (0, 0, 1) give the edge V0-V1.
            if (points.Count != 2 || points[0].Equals(points[1]))
            {
                return null;
            }

            return new Segment3(points[0], points[1]);
        }
    }

    public static class IntersectionAxisAlignedBox3
    {
        /// <summary>True when the plane passes through or touches the box.</summary>
        public static bool Intersects(this AxisAlignedBox3 box, Plane3 plane)
        {
            var n = plane.Normal;
            // How far the box reaches along the normal from its centre, each extent weighted by
            // the size of the matching normal component.
            var radius = (box.ExtentX * Math.Abs(n.X)) + (box.ExtentY * Math.Abs(n.Y)) + (box.ExtentZ * Math.Abs(n.Z));
            return Math.Abs(plane.SignedDistanceTo(box.Center)) <= radius;
        }
    }
}
