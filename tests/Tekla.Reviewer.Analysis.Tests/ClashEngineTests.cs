using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Analysis;
using Xunit;

namespace Tekla.Reviewer.Analysis.Tests
{
    public class ClashEngineTests
    {
        private static List<object> Run(ClashEngine.ClashEngine engine)
        {
            Assert.True(engine.Start(true));
            var results = new List<object>();
            object result;
            while ((result = engine.PopResult()) != null)
            {
                results.Add(result);
            }

            Assert.False(engine.InProgress);
            Assert.Equal(engine.TestsTotal, engine.TestsDone);
            return results;
        }

        [Fact]
        public void WallsAgainstColumnsGiveOneResultPerPairByHowTheBoxesMeet()
        {
            var engine = new ClashEngine.ClashEngine { ClearanceRange = 500 };
            engine.Add("wall", 1, new AxisAlignedBox3(0, 6000, 0, 200, 0, 3000));
            engine.Add("column through", 2, new AxisAlignedBox3(2850, 3150, -50, 250, 0, 3000));
            engine.Add("column in", 2, new AxisAlignedBox3(100, 150, 50, 150, 100, 200));
            engine.Add("column near", 2, new AxisAlignedBox3(5000, 5300, 500, 800, 0, 3000));
            engine.Add("column far", 2, new AxisAlignedBox3(5000, 5300, 5000, 5300, 0, 3000));
            engine.Add("column touching", 2, new AxisAlignedBox3(6000, 6300, 0, 300, 0, 3000));
            engine.Skip(2, 2);

            var results = Run(engine);

            var cut = Assert.IsType<CutThrough>(Assert.Single(results, r => r is CutThrough));
            Assert.Equal("column through", cut.EntityThatCuts);
            var inside = Assert.IsType<IsInside>(Assert.Single(results, r => r is IsInside));
            Assert.Equal("column in", inside.ContainedEntity);
            var near = Assert.IsType<MinimumDistance>(Assert.Single(results, r => r is MinimumDistance));
            Assert.Equal(300, near.MinimumSegmentBetweenObject.Extent * 2, 6);
            var touching = Assert.IsType<Clash>(Assert.Single(results, r => r is Clash));
            Assert.Equal(new object[] { "wall", "column touching" }, new[] { touching.FirstEntity, touching.SecondEntity });
            Assert.Equal(0, touching.PenetrationDepth);
            Assert.Equal(4, results.Count);
        }

        [Fact]
        public void OverlapDepthIsTheShallowestAxisAndThePlacementMovesTheBox()
        {
            var engine = new ClashEngine.ClashEngine();
            engine.Add("a", 1, new AxisAlignedBox3(0, 10, 0, 10, 0, 10));
            var turned = new AffineTransform3(UnitVector3.UnitY, -UnitVector3.UnitX, UnitVector3.UnitZ, new Vector3(20, 0, 0), 2);
            engine.Add("b", 1, new AxisAlignedBox3(0, 2, 5, 7, -1, 1), turned);

            var clash = Assert.IsType<Clash>(Assert.Single(Run(engine)));

            Assert.Equal(2, clash.PenetrationDepth, 6);
            Assert.Equal(new Vector3(6, 0, 0), (Vector3)clash.FirstPoint);
            Assert.Equal(new Vector3(10, 4, 2), (Vector3)clash.SecondPoint);
        }

        [Fact]
        public void CancelStopsTheCheckAndDropsItsResults()
        {
            var engine = new ClashEngine.ClashEngine();
            for (int i = 0; i < 2000; i++)
            {
                engine.Add(i, 1, new AxisAlignedBox3(0, 1, i, i + 1.5, 0, 1));
            }

            Assert.True(engine.Start(false));
            Assert.True(engine.Cancel());

            Assert.False(engine.InProgress);
            Assert.Null(engine.PopResult());
            Assert.False(engine.Cancel());
        }

        [Fact]
        public void SkippedClassesTheSameObjectAndBoxesWithoutVolumeAreNotTested()
        {
            var engine = new ClashEngine.ClashEngine();
            engine.Add("a", 1, new AxisAlignedBox3(0, 10, 0, 10, 0, 10));
            engine.Add("b", 1, new AxisAlignedBox3(5, 15, 5, 15, 5, 15));
            engine.Add("point", 2, new AxisAlignedBox3(5, 5, 5, 5, 5, 5));
            engine.Add("a", 3, new AxisAlignedBox3(0, 10, 0, 10, 0, 10));
            engine.Skip(1, 1);
            engine.Skip(3, 1);

            var failed = Assert.IsType<FailedSolid>(Assert.Single(Run(engine)));
            Assert.Equal("point", failed.ObjectHavingTheSolid);
            Assert.Equal(0, engine.TestsTotal);
        }
    }
}
