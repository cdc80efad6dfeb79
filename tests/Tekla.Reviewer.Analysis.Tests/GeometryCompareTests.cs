/*
 * Checks that GeometryCompare pairs objects from a "before" set and an "after" set by Guid. Pairs
 * with equal geometry go to Matching and others to Changed, while unpaired objects land in
 * FirstOnly or SecondOnly. Part makes a beam cube of the given edge length from the origin.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Analysis;
using Tekla.ModelSharingFoundation.Data;
using Xunit;

namespace Tekla.Reviewer.Analysis.Tests
{
    public class GeometryCompareTests
    {
        private static ReferenceObject Part(Guid guid, double size)
        {
            var box = new AxisAlignedBox3(0, size, 0, size, 0, size);
            return new ReferenceObject(0, new ReferenceObjectClassIfc(ReferenceObjectTypeIfc.Beam), box, null, new ReferenceObjectGuid(guid), new GeometryClassification(box.Max - box.Min));
        }

        [Fact]
        public void ObjectsArePairedByGuidAndSortedBySimilarity()
        {
            Guid same = Guid.NewGuid(), resized = Guid.NewGuid();
            ReferenceObject sameBefore = Part(same, 100), sameAfter = Part(same, 100), resizedBefore = Part(resized, 100), resizedAfter = Part(resized, 300);
            ReferenceObject removed = Part(Guid.NewGuid(), 100), added = Part(Guid.NewGuid(), 100);

            // The second set is in a different order from the first, so pairing has to come from
            // the Guid and not from position.
            var compare = new GeometryCompare(new[] { sameBefore, resizedBefore, removed }, new[] { resizedAfter, added, sameAfter });

            Assert.Equal(Tuple.Create(sameBefore, sameAfter), Assert.Single(compare.Matching));
            // The same Guid with edge lengths 100 and 300 gives different boxes, so the pair
            // counts as changed.
            Assert.Equal(Tuple.Create(resizedBefore, resizedAfter), Assert.Single(compare.Changed));
            Assert.Same(removed, Assert.Single(compare.FirstOnly));
            Assert.Same(added, Assert.Single(compare.SecondOnly));
            Assert.Empty(compare.ChangedSets);
        }

        [Fact]
        public void AnObjectPairsWithOneObjectOnly()
        {
            Guid guid = Guid.NewGuid();
            ReferenceObject first = Part(guid, 100), copy = Part(guid, 100), after = Part(guid, 100);

            // Two "before" objects share one Guid. Only the first in the list is paired, and the
            // copy is reported as FirstOnly.
            var compare = new GeometryCompare(new[] { first, copy }, new[] { after });

            Assert.Equal(Tuple.Create(first, after), Assert.Single(compare.Matching));
            Assert.Same(copy, Assert.Single(compare.FirstOnly));
        }
    }
}
