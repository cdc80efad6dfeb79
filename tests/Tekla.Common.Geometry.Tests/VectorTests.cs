/*
 * Checks the geometry value types: normalising vectors into unit vectors, unit cross products and
 * perpendiculars, angle conversion and arithmetic, and segments stored as a centre, a unit
 * direction and a half-length extent. Near compares two vectors by the length of their difference,
 * so every vector assertion here tolerates rounding below 1e-9.
 */
using System;
using Xunit;

namespace Tekla.Common.Geometry.Tests
{
    public class VectorTests
    {
        internal static void Near(Vector3 expected, Vector3 actual, double tolerance = 1e-9)
        {
            Assert.True((expected - actual).Length < tolerance, "expected " + expected + " but was " + actual);
        }

        [Fact]
        public void NormalisingGivesUnitLengthAndRefusesTheZeroVector()
        {
            var unit = new Vector3(3, 4, 0).GetNormalized();
            Near(new Vector3(0.6, 0.8, 0), unit);
            // Squaring double.MaxValue would overflow to infinity, yet the result must still be
            // (1,0,0), so normalisation has to survive such a length.
            Near(new Vector3(1, 0, 0), new UnitVector3(double.MaxValue, 0, 0));

            UnitVector3 none;
            Assert.False(Vector3.Zero.TryGetNormalized(out none));
            Assert.Throws<InvalidOperationException>(() => Vector3.Zero.GetNormalized());
            // UnitX crossed with the parallel (2,0,0) has zero length, so the unit cross product
            // has nothing to normalise and throws, as GetNormalized does on Vector3.Zero.
            Assert.Throws<InvalidOperationException>(() => UnitVector3.UnitX.UnitCross(new Vector3(2, 0, 0)));

            UnitVector3 flipped = -unit;
            Near(new Vector3(-0.6, -0.8, 0), flipped);
            Assert.Equal(UnitVector3.UnitZ, UnitVector3.UnitX.UnitCross(UnitVector3.UnitY));
            Assert.Equal(new UnitVector2(0, 1), UnitVector2.UnitX.Perpendicular());
        }

        [Fact]
        public void AnglesConvertBetweenDegreesAndRadians()
        {
            var half = Angle.FromDegrees(180);
            Assert.Equal(Math.PI, half.Radians, 12);
            Assert.Equal(45, (half / 4).Degrees, 12);
            Assert.Equal(1, (half / 4).Tan, 12);
            // half / 6 is 30 degrees, times 3 is 90, plus 180 gives 270.
            Assert.Equal(270, (half + (3 * (half / 6))).Degrees, 12);
        }

        [Fact]
        public void SegmentExtentIsHalfTheLengthAndProjectionStaysOnTheSegment()
        {
            var segment = new Segment3(new Vector3(0, 0, 0), new Vector3(4, 0, 0));
            Assert.Equal(2, segment.Extent);
            Near(new Vector3(2, 0, 0), segment.Origin);
            // (9,3,0) projects onto the line at x = 9, past the positive end, so it is clamped to
            // (4,0,0); (1,5,0) falls inside and keeps x = 1.
            Near(new Vector3(4, 0, 0), segment.ProjectPoint(new Vector3(9, 3, 0)));
            Near(new Vector3(1, 0, 0), segment.ProjectPoint(new Vector3(1, 5, 0)));

            var built = new Segment3(new Vector3(2, 0, 0), UnitVector3.UnitX, 2);
            Near(segment.NegativeEnd, built.NegativeEnd);
            Near(segment.PositiveEnd, built.PositiveEnd);
            // A segment whose two ends coincide has no direction of its own, and UnitX is expected
            // in its place.
            Assert.Equal(UnitVector3.UnitX, new Segment3(Vector3.UnitY, Vector3.UnitY).Direction);
        }
    }
}
