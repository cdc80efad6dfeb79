/*
 * Checks the shortest-distance helpers between rays, segments, rectangles, planes, lines and arcs
 * against hand-worked cases. This includes the case where the nearest point lies behind a ray's
 * origin. Points are compared through Near from VectorTests, and distances to nine or six decimal
 * places.
 */
using Xunit;
using static Tekla.Common.Geometry.Tests.VectorTests;

namespace Tekla.Common.Geometry.Tests
{
    public class DistanceTests
    {
        /// <summary>
        /// Starts 5 above (1, 0) and points straight down.
        /// </summary>
        private static readonly Ray3 DownFromAbove = new Ray3(new Vector3(1, 0, 5), -UnitVector3.UnitZ);

        [Fact]
        public void ShortestSegmentRunsFromTheRayToTheOtherObject()
        {
            var segment = new Segment3(new Vector3(-3, 2, 0), new Vector3(3, 2, 0));
            // The ray's line x = 1, y = 0 passes the segment at (1, 2, 0), leaving a gap of 2
            // along Y.
            var shortest = DistanceRay3.ShortestSegmentTo(DownFromAbove, segment);
            Near(new Vector3(1, 0, 0), shortest.NegativeEnd);
            Near(new Vector3(1, 2, 0), shortest.PositiveEnd);
            Assert.Equal(2, DistanceRay3.DistanceTo(DownFromAbove, segment), 9);
            Near(new Vector3(1, 2, 0), DistanceSegment3.ClosestPointTo(segment, DownFromAbove));

            // Behind the ray origin the distance is taken from the origin itself.
            var above = new Segment3(new Vector3(1, -1, 8), new Vector3(1, 1, 8));
            // The segment lies at z = 8, above the origin, so no point on the ray is nearer to it
            // than the origin.
            Near(DownFromAbove.Origin, DistanceRay3.ClosestPointTo(DownFromAbove, above));
            // From (1, 0, 5) to (1, 0, 8) is 3.
            Assert.Equal(3, DownFromAbove.DistanceTo(new Vector3(1, 0, 8)), 9);
        }

        [Fact]
        public void SegmentsMeetAtTheirNearestEndsOrCrossing()
        {
            var a = new Segment3(new Vector3(0, 0, 0), new Vector3(2, 0, 0));
            // The nearest ends lie at 2 and 5 on X, giving a distance of 3.
            Assert.Equal(3, DistanceSegment3.DistanceTo(a, new Segment3(new Vector3(5, 0, 0), new Vector3(9, 0, 0))), 9);
            // This segment crosses over a at x = 1, one unit above it.
            Assert.Equal(1, DistanceSegment3.DistanceTo(a, new Segment3(new Vector3(1, -1, 1), new Vector3(1, 1, 1))), 9);
            var parallel = DistanceSegment3.ShortestSegmentTo(a, new Segment3(new Vector3(1, 2, 0), new Vector3(5, 2, 0)));
            // The segments overlap for x from 1 to 2 and lie 2 apart. Extent is half the length,
            // so it is doubled.
            Assert.Equal(2, parallel.Extent * 2, 9);
            // A zero-length segment at a's end point touches a.
            Assert.Equal(0, DistanceSegment3.DistanceTo(a, new Segment3(new Vector3(2, 0, 0), new Vector3(2, 0, 0))), 9);
        }

        [Fact]
        public void RectanglePlaneLineAndArcDistances()
        {
            var rectangle = new Rectangle3(Vector3.Zero, UnitVector3.UnitX, UnitVector3.UnitY, 2, 1);
            // The numbers fit a rectangle centred at the origin that reaches 2 along X and 1 along
            // Y. The nearest point is (2, 0, 0), the offset is (3, 0, 4), and its length is 5.
            Assert.Equal(5, DistanceVector3.DistanceTo(new Vector3(5, 0, 4), rectangle), 9);
            Near(new Vector3(1, 0, 0), DistanceRectangle3.ClosestPointTo(rectangle, DownFromAbove));
            // The upward ray at (4, 3) misses the rectangle, so the nearest point is the corner
            // (2, 1, 0).
            Near(new Vector3(2, 1, 0), DistanceRectangle3.ClosestPointTo(rectangle, new Ray3(new Vector3(4, 3, 2), UnitVector3.UnitZ)));

            // This is the plane z = 2. The number is the offset along the normal.
            var plane = new Plane3(UnitVector3.UnitZ, 2.0);
            var foot = DistancePlane3.ShortestSegmentTo(plane, new Vector3(1, 1, 7));
            Near(new Vector3(1, 1, 2), foot.NegativeEnd);
            Near(new Vector3(0, 0, 2), plane.ClosestPointTo(Vector3.Zero));
            Near(new Vector3(3, 0, 0), DistanceLine3.ClosestPointTo(new Line3(Vector3.Zero, UnitVector3.UnitX), new Vector3(3, 4, 0)));

            var quarter = new Arc3(new Circle3(Vector3.Zero, UnitVector3.UnitX, UnitVector3.UnitY, 2), Angle.FromDegrees(0), Angle.FromDegrees(90));
            var ray = new Ray3(new Vector3(5, 5, 3), -UnitVector3.UnitZ);
            // The ray at (5, 5) is nearest to the arc at 45 degrees, where radius 2 gives (√2, √2,
            // 0).
            Near(new Vector3(System.Math.Sqrt(2), System.Math.Sqrt(2), 0), DistanceArc3.ClosestPointTo(quarter, ray), 1e-6);
            // The ray lies 5√2 from the arc's axis, and subtracting the radius 2 gives the
            // distance.
            Assert.Equal((5 * System.Math.Sqrt(2)) - 2, DistanceRay3.DistanceTo(ray, quarter), 6);
        }
    }
}
