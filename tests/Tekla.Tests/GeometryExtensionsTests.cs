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

            Assert.True(given.IsParallel(other));
            Assert.True(given.IsParallel(-1.0 * other));
            Assert.True(given.IsParallel(Vector3.Zero));
            Assert.False(given.IsParallel(new Vector3(0.1, 0.2, 0.31)));
        }
    }
}
