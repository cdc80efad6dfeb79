/*
 * Checks intersection queries against the ground plane z = 0. A result exists only where a ray,
 * segment or triangle actually reaches the plane, and parallel objects give null. A segment lying
 * in the plane intersects it without giving a single point. The tests also cover two planes
 * meeting in a line and an axis-aligned box touching a plane with its face.
 */
using Xunit;
using static Tekla.Common.Geometry.Tests.VectorTests;

namespace Tekla.Common.Geometry.Tests
{
    public class IntersectionTests
    {
        private static readonly Plane3 Ground = new Plane3(UnitVector3.UnitZ, Vector3.Zero);

        [Fact]
        public void PlaneMeetsLinesRaysAndSegmentsOnlyWhereTheyReach()
        {
            var down = new Ray3(new Vector3(1, 2, 3), -UnitVector3.UnitZ);
            Near(new Vector3(1, 2, 0), down.IntersectionWith(Ground).Value);
            // This ray points up from z = 3, away from the plane.
            Assert.Null(new Ray3(new Vector3(1, 2, 3), UnitVector3.UnitZ).IntersectionWith(Ground));
            // A line extends both ways, so despite its upward direction it still meets the plane.
            Near(new Vector3(1, 2, 0), Ground.IntersectionWith(new Line3(new Vector3(1, 2, 3), UnitVector3.UnitZ)).Value);
            Assert.Null(Ground.IntersectionWith(new Line3(new Vector3(0, 0, 1), UnitVector3.UnitX)));

            var crossing = new Segment3(new Vector3(0, 0, -1), new Vector3(0, 0, 3));
            Near(Vector3.Zero, IntersectionSegment3.IntersectionWith(crossing, Ground).Value);
            // This segment spans z from 1 to 3 and never reaches 0.
            Assert.Null(IntersectionSegment3.IntersectionWith(new Segment3(new Vector3(0, 0, 1), new Vector3(0, 0, 3)), Ground));

            var lying = new Segment3(Vector3.Zero, Vector3.UnitX);
            Assert.True(Ground.Intersects(lying));
            // Lying in the plane, the segment touches it everywhere. Intersects is true, but there
            // is no single point to return.
            Assert.Null(Ground.IntersectionWith(lying));
            Assert.False(Ground.Intersects(new Segment3(Vector3.UnitZ, new Vector3(1, 0, 1))));
        }

        [Fact]
        public void TwoPlanesMeetInALineAndParallelPlanesDoNot()
        {
            var wall = new Plane3(UnitVector3.UnitX, 2.0);
            var line = Ground.IntersectionWith(wall).Value;
            Near(new Vector3(2, 0, 0), line.Origin);
            // The line runs along Y, in either direction.
            Assert.Equal(1, System.Math.Abs(line.Direction.Y), 12);
            // Normal −Z with 5 gives a plane parallel to the ground, so there is no line.
            Assert.Null(Ground.IntersectionWith(new Plane3(-UnitVector3.UnitZ, 5.0)));
            // From (0, 0, 1) the edges to the other two points are X and Y, and X × Y = Z gives
            // the normal.
            Near(new Vector3(0, 0, 1), new Plane3(Vector3.UnitZ, new Vector3(1, 0, 1), new Vector3(0, 1, 1)).Normal);
        }

        [Fact]
        public void TriangleAndBoxAgainstAPlane()
        {
            var triangle = new Triangle3(new Vector3(0, 0, -1), new Vector3(2, 0, 1), new Vector3(0, 2, 1));
            var cut = IntersectionTriangle3.IntersectionWith(triangle, Ground).Value;
            // The cut joins the edge midpoints (1, 0, 0) and (0, 1, 0), which lie √2 apart. Extent
            // is half of that.
            Assert.Equal(System.Math.Sqrt(2), cut.Extent * 2, 9);
            Assert.Null(IntersectionTriangle3.IntersectionWith(triangle, new Plane3(UnitVector3.UnitZ, 5.0)));

            var box = new AxisAlignedBox3(-1, 1, -1, 1, 0, 4);
            // The box's top face is at z = 4, so touching counts, while 4.5 lies above the box.
            Assert.True(IntersectionAxisAlignedBox3.Intersects(box, new Plane3(UnitVector3.UnitZ, 4.0)));
            Assert.False(IntersectionAxisAlignedBox3.Intersects(box, new Plane3(UnitVector3.UnitZ, 4.5)));
        }
    }
}
