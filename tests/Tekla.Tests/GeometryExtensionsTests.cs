/*
 * Checks the IsParallel and IsInLine extensions on vectors and segments, including values that
 * differ only by floating-point rounding left over from subtracting points.
 */
using Tekla.Common.Geometry;
using Xunit;

namespace Tekla.Tests
{
    public class GeometryExtensionsTests
    {
        [Fact]
        public void ParallelVectorsAreParallelDespiteRounding()
        {
            var given = new Vector3(1, 2, 3);
            var other = new Vector3(0.1, 0.2, 0.3);

            // (0.1,0.2,0.3) is (1,2,3) scaled by 0.1; the negated vector and the zero vector also
            // count as parallel, but changing the last component to 0.31 does not.
            Assert.True(given.IsParallel(other));
            Assert.True(given.IsParallel(-1.0 * other));
            Assert.True(given.IsParallel(Vector3.Zero));
            Assert.False(given.IsParallel(new Vector3(0.1, 0.2, 0.31)));

            // The difference of two points leaves rounding in the direction.
            var unit = (new Vector3(0.3, 0.6, 0.9) - new Vector3(0.2, 0.4, 0.6)).GetNormalized();
            // (0.3,0.6,0.9) minus (0.2,0.4,0.6) equals (0.1,0.2,0.3) only up to rounding, yet once
            // normalized it still counts as parallel in either sign.
            Assert.True(given.GetNormalized().IsParallel(unit));
            Assert.True(given.GetNormalized().IsParallel(-unit));
            Assert.False(given.GetNormalized().IsParallel(UnitVector3.UnitX));
        }

        [Fact]
        public void CollinearSegmentsAreParallelAndInLine()
        {
            var given = new Segment3(new Vector3(0, 0, 0), new Vector3(0.3, 0.6, 0.9));
            // Runs from (0.4,0.8,1.2) back to (0.1,0.2,0.3), on the same line as given but in the
            // opposite direction.
            var other = new Segment3(new Vector3(0.4, 0.8, 1.2), new Vector3(0.1, 0.2, 0.3));

            Assert.True(given.IsParallel(other));
            Assert.True(given.IsInLine(other));
            // Reversed, the segment has the same middle point: the offset between the origins is zero.
            Assert.True(given.IsInLine(new Segment3(given.PositiveEnd, given.NegativeEnd)));
            // Shifted up by 1 in Z, the segment is still parallel but no longer in line.
            Assert.False(given.IsInLine(new Segment3(new Vector3(0, 0, 1), new Vector3(0.3, 0.6, 1.9))));
        }
    }
}
