/*
 * Checks the value types of the model-sharing data layer. These are the compact IFC form of
 * reference-object GUIDs and value equality of GUIDs, geometry classifications and complex
 * properties when used as dictionary and set keys. They also cover the text of a minimum-distance
 * result and an empty geometric model rendering to a white bitmap of the requested size.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Analysis;
using Tekla.ModelSharingFoundation.Data.Interop;
using Xunit;

namespace Tekla.ModelSharingFoundation.Data.Tests
{
    public class DataTests
    {
        [Theory]
        [InlineData("00000000-0000-0000-0000-000000000000", "0000000000000000000000")]
        [InlineData("ffffffff-ffff-ffff-ffff-ffffffffffff", "3$$$$$$$$$$$$$$$$$$$$$")]
        [InlineData("00000000-0000-0000-0000-000000000041", "0000000000000000000011")]
        public void AGuidPrintsInTheCompactIfcForm(string guid, string ifc)
        {
            // Each expected compact form is 22 characters long.
            Assert.Equal(ifc, new ReferenceObjectGuid(new Guid(guid)).AsIfcString());
        }

        [Fact]
        public void EqualGuidsFindTheSameKey()
        {
            var guid = Guid.NewGuid();
            var objects = new Dictionary<ReferenceObjectGuid, int> { { new ReferenceObjectGuid(guid), 1 } };

            Assert.True(objects.ContainsKey(new ReferenceObjectGuid(guid)));
            // A GUID built from the integer 7 differs both from the stored key and from the
            // default value.
            Assert.False(objects.ContainsKey(new ReferenceObjectGuid(7)));
            Assert.True(new ReferenceObjectGuid(7) != default(ReferenceObjectGuid));
        }

        [Fact]
        public void EqualClassificationsFindTheSameKey()
        {
            var size = new Vector3(1, 2, 3);
            var classes = new HashSet<GeometryClassification> { new GeometryClassification(size, new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }) };

            // A fresh array with equal elements must still match, so equality and hashing compare
            // the eight numbers by value rather than by array reference.
            Assert.Contains(new GeometryClassification(size, new double[] { 1, 2, 3, 4, 5, 6, 7, 8 }), classes);
        }

        [Fact]
        public void PropertiesWithoutDescriptionFindTheSameKey()
        {
            // Each call builds a new property with a null description and a nested value with null
            // fields, so the set lookup checks that equality and hashing cope with nulls.
            Func<Ifc2X3ComplexProperty> property = () => new Ifc2X3ComplexProperty("Pset", null, "usage", new object[] { new Ifc2X3PropertySingleValue("Width", null, null) });
            var properties = new HashSet<Ifc2X3ComplexProperty> { property() };

            Assert.Contains(property(), properties);
            // Equals(null) must return false rather than throw.
            Assert.False(property().Equals(null));
        }

        [Fact]
        public void MinimumDistanceTellsTheWholeLength()
        {
            var distance = new MinimumDistance("a", "b", new Segment3(new Vector3(0, 0, 0), new Vector3(10, 0, 0)));

            // The segment from 0 to 10 has length 10, so the text reports the full length, not the
            // half-length extent of 5.
            Assert.StartsWith("Minimum distance is " + new LengthMeasure(10), distance.ToString());
        }

        [Fact]
        public void AModelRendersABlankPictureOfTheSizeAskedAndDisposes()
        {
            using (var model = new GeometricModel())
            using (var renderer = new BitmapRenderer(model.ViewBinding))
            using (var bitmap = renderer.RenderToOrthogonal(new Vector3(0, 0, 10), new UnitVector3(0, 0, -1), new UnitVector3(0, 1, 0), 4, 3, 1))
            {
                // An empty model has no world bounding box.
                Assert.Null(model.WorldBoundingBox);
                Assert.Equal(4, bitmap.Width);
                Assert.Equal(3, bitmap.Height);
                // (3,2) is the bottom-right pixel of the 4 by 3 image, and an empty model leaves
                // it white.
                Assert.Equal(System.Drawing.Color.White.ToArgb(), bitmap.GetPixel(3, 2).ToArgb());
            }
        }
    }
}
