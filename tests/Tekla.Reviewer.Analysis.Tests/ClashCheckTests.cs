/*
 * Tests the native clash check on boxes that come either from the sample IFC model or from
 * hand-built parts. Each test puts the objects into two classifications and ignores each
 * classification against itself, so only wall–column pairs are tested. It then starts the check
 * and collects results by polling until the check stops. xUnit makes a new instance for each test,
 * so every test gets its own manager and loaded file, and Dispose releases them. Part builds one
 * box object, Add places a set of boxes under one classification with an x offset, and Results
 * drains the output of a finished check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Analysis;
using Tekla.ModelSharingFoundation.Data;
using Xunit;
using NativeAnalysis = Tekla.ModelSharingFoundation.Data.Analysis;

namespace Tekla.Reviewer.Analysis.Tests
{
    public class ClashCheckTests : IDisposable
    {
        /// <summary>
        /// Owns the loaded reference file, so it must outlive every check that uses referenceFile
        /// and is released only in Dispose.
        /// </summary>
        private readonly ReferenceFileManager manager = new ReferenceFileManager();
        private readonly ReferenceFile referenceFile;

        public ClashCheckTests()
        {
            // Plug-ins are added before the file is loaded, the same order the other test classes
            // keep.
            manager.AddPlugInsFromRegistry();
            // The path resolves against the test output folder, so Data/walls-and-columns.ifc must
            // be copied there with the build.
            referenceFile = manager.LoadReferenceFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "walls-and-columns.ifc"));
        }

        public void Dispose()
        {
            manager.Dispose();
        }

        /// <summary>
        /// Arguments come in min/max pairs per axis, as AxisAlignedBox3 takes them. For example, 0,
        /// 6000, 0, 200, 0, 3000 gives a 6000 × 200 × 3000 box, and that size is also what
        /// GeometryClassification receives. Each call gets a new Guid, so two parts with equal
        /// boxes are still distinct objects.
        /// </summary>
        private static ReferenceObject Part(ReferenceObjectTypeIfc type, double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
        {
            var box = new AxisAlignedBox3(minX, maxX, minY, maxY, minZ, maxZ);
            return new ReferenceObject(0, new ReferenceObjectClassIfc(type), box, null, new ReferenceObjectGuid(Guid.NewGuid()), new GeometryClassification(box.Max - box.Min));
        }

        /// <summary>
        /// All parts in one call share a classification and a placement. The placement is a
        /// translation of (offsetX, 0, 0) with unit axes and scale 1.0, so an offset of 1000 moves
        /// every part 1000 along x and nothing else.
        /// </summary>
        private void Add(ClashCheck check, ClashCheckClassification classification, double offsetX, params ReferenceObject[] parts)
        {
            check.AddReferenceObjects(referenceFile, parts.Select(p => new KeyValuePair<ReferenceObject, ClashCheckClassification>(p, classification)),
                new PositionVector(offsetX, 0, 0), UnitVector.UnitX, UnitVector.UnitY, UnitVector.UnitZ, 1.0);
        }

        /// <summary>
        /// Pops everything queued on each pass while the check is in progress and sleeps 10 ms
        /// between passes. The final assertion fails the test if the check stopped before
        /// TotalTests tests were done. Results come back in pop order, so callers sort or filter
        /// them by type.
        /// </summary>
        private static List<object> Results(ClashCheck check)
        {
            var results = new List<object>();
            while (check.IsInProgress())
            {
                object result;
                while ((result = check.PopResult()) != null)
                {
                    results.Add(result);
                }

                Thread.Sleep(10);
            }

            Assert.Equal(check.TotalTests, check.TestsDone);
            return results;
        }

        [Fact]
        public void WallsAgainstColumnsOfALoadedModelGiveAClashAndAClearance()
        {
            // Groups the file's objects by their IFC type name, such as "WallStandardCase" or
            // "Column", so each test can pick them out by type.
            var parts = referenceFile.ReferenceObjectCollection.ToLookup(o => o.ReferenceObjectClass.TypeInFormat.ToString());
            using (var check = new ClashCheck())
            {
                ClashCheckClassification walls = check.CreateClassification(), columns = check.CreateClassification();
                check.IgnoreClashCheckingByClass(walls, walls);
                check.IgnoreClashCheckingByClass(columns, columns);
                Add(check, walls, 0, parts["WallStandardCase"].ToArray());
                Add(check, columns, 0, parts["Column"].ToArray());

                Assert.True(check.DoClashCheck());
                var results = Results(check);

                // The test expects exactly one clash and one clearance from this file, and nothing
                // else.
                Assert.Equal(2, results.Count);
                var clash = Assert.Single(results.OfType<NativeAnalysis.Clash>());
                Assert.Equal(200, clash.PenetrationDepth, 6);
                // The wall is expected as the first entity because walls were added before
                // columns.
                Assert.Equal(new[] { parts["WallStandardCase"].Single(), parts["Column"].First() }, new[] { clash.FirstEntity, clash.SecondEntity });
                var clearance = Assert.Single(results.OfType<NativeAnalysis.MinimumDistance>());
                // Extent is doubled before it is compared with the 300 mm gap, so the test treats
                // it as half the segment's length.
                Assert.Equal(300, clearance.MinimumSegmentBetweenObject.Extent * 2, 6);
                Assert.Equal(parts["Column"].ElementAt(1), clearance.SecondEntity);
            }
        }

        [Fact]
        public void PlacedBoxesGiveClashesTouchesContainmentAndClearances()
        {
            // The wall spans x 0–6000, y 0–200 and z 0–3000.
            var wall = Part(ReferenceObjectTypeIfc.Wall, 0, 6000, 0, 200, 0, 3000);
            using (var check = new ClashCheck())
            {
                ClashCheckClassification walls = check.CreateClassification(), columns = check.CreateClassification();
                check.IgnoreClashCheckingByClass(walls, walls);
                check.IgnoreClashCheckingByClass(columns, columns);
                Add(check, walls, 0, wall);
                // The columns' model is placed 1000 mm further along x: a column through the wall, one touching its end,
                // one within it, one 300 mm from it and one far away.
                Add(check, columns, 1000, Part(ReferenceObjectTypeIfc.Column, 1850, 2150, -50, 250, 0, 3000), Part(ReferenceObjectTypeIfc.Column, 5000, 5300, 0, 300, 0, 3000),
                    Part(ReferenceObjectTypeIfc.Column, -900, -850, 50, 150, 100, 200), Part(ReferenceObjectTypeIfc.Column, 3000, 3300, 500, 800, 0, 3000),
                    Part(ReferenceObjectTypeIfc.Column, 3000, 3300, 5000, 5300, 0, 3000));

                Assert.True(check.DoClashCheck());
                var results = Results(check);

                // Sorting by depth puts the touching pair, depth 0, before the crossing one.
                var clashes = results.OfType<NativeAnalysis.Clash>().OrderBy(c => c.PenetrationDepth).ToList();
                Assert.Equal(2, clashes.Count);
                Assert.Equal(0, clashes[0].PenetrationDepth);
                // The second column moves to x 6000–6300 and meets the wall's end face at x 6000,
                // so the touch point is (6000, 0, 0).
                Assert.Equal(new Vector3(6000, 0, 0), (Vector3)clashes[0].FirstPoint);
                // The first column moves to x 2850–3150 and spans y −50 to 250, which covers the
                // wall's whole 200 mm thickness. The depth is therefore 200, and the midpoint of
                // the clash points is the centre (3000, 100, 1500).
                Assert.Equal(200, clashes[1].PenetrationDepth);
                Assert.Equal(new Vector3(3000, 100, 1500), ((Vector3)clashes[1].FirstPoint + clashes[1].SecondPoint) / 2);
                Assert.Same(wall, clashes[1].FirstEntity);
                // The third column moves to x 100–150, y 50–150, z 100–200, which lies wholly
                // inside the wall.
                var contained = Assert.Single(results.OfType<NativeAnalysis.IsInside>());
                Assert.Same(wall, contained.ContainingEntity);
                // The fourth column spans y 500–800, which is 300 from the wall's face at y 200.
                // The fifth column, at y 5000 and beyond, gives no result.
                var clearance = Assert.Single(results.OfType<NativeAnalysis.MinimumDistance>());
                Assert.Equal(300, clearance.MinimumSegmentBetweenObject.Extent * 2, 6);
                Assert.Equal(4, results.Count);
            }
        }

        [Fact]
        public void CancellingARunningCheckStopsItAndDropsItsResults()
        {
            using (var check = new ClashCheck())
            {
                // 2000 beams step 100 along y but are each 150 long, so neighbours overlap by 50.
                // They share one classification that is not ignored against itself, so the check
                // has enough pairs to still be running when it is cancelled.
                Add(check, check.CreateClassification(), 0, Enumerable.Range(0, 2000).Select(i => Part(ReferenceObjectTypeIfc.Beam, 0, 100, i * 100, i * 100 + 150, 0, 100)).ToArray());

                Assert.True(check.DoClashCheck());
                Assert.True(check.IsInProgress());
                Assert.True(check.CancelClashCheck());

                Assert.False(check.IsInProgress());
                Assert.Null(check.PopResult());
                // A cancelled check may have done fewer tests than its total, unlike the complete
                // runs in Results.
                Assert.True(check.TestsDone <= check.TotalTests);
            }
        }
    }
}
