using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Xunit;

namespace Tekla.IfcImport.Tests
{
    public class IfcReaderTests
    {
        private static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        private static void AssertBox(IfcBox box, double x0, double y0, double z0, double x1, double y1, double z1)
        {
            var expected = new[] { x0, y0, z0, x1, y1, z1 };
            var actual = new[] { box.MinX, box.MinY, box.MinZ, box.MaxX, box.MaxY, box.MaxZ };
            Assert.True(expected.Zip(actual, (e, a) => Math.Abs(e - a) < 1e-9).All(ok => ok), box.ToString());
        }

        [Fact]
        public void LoadsTheTwoStoreySample()
        {
            int last = -1;
            var model = IfcReader.Read(DataFile("two-storey.ifc"), p => last = p);

            Assert.False(model.Failed);
            Assert.Empty(model.Log);
            Assert.Equal(100, last);
            Assert.Equal("IFC2X3", model.Schema);
            Assert.Equal(0.001, model.LengthUnit);
            Assert.Equal(new[] { "Sample project", "Site", "Building", "Level 1", "Level 2", "Wall A", "Wall B", "S\u00e4ule C1", "Floor slab" },
                model.Products.Select(p => p.Name));
            var byName = model.Products.ToDictionary(p => p.Name);
            AssertBox(byName["Wall A"].Box, 0, 0, 0, 6, 0.2, 3);
            AssertBox(byName["Wall B"].Box, 6, 0, 0, 6.2, 4, 3);
            AssertBox(byName["S\u00e4ule C1"].Box, 2.85, 1.85, 0, 3.15, 2.15, 3);
            AssertBox(byName["Floor slab"].Box, 0, 0, 3, 6.2, 4, 3.2);
            AssertBox(byName["Level 2"].Box, 0, 0, 3, 0, 0, 3);
            Assert.False(byName["Level 2"].HasSolid);
            Assert.Null(byName["Sample project"].Box);

            Assert.Equal(new[] { "A-WALL", "S-STRUCTURE" }, model.Layers.Select(l => l.Name));
            Assert.Equal(new[] { "Wall A", "Wall B" }, model.Layers[0].Products.Select(p => p.Name));
            Assert.Equal(new[] { "S\u00e4ule C1", "Floor slab" }, model.Layers[1].Products.Select(p => p.Name));
            Assert.True(model.Layers[0].Visible);
            Assert.False(model.Layers[1].Visible);

            var zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ifczip");
            try
            {
                using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                    archive.CreateEntryFromFile(DataFile("two-storey.ifc"), "two-storey.ifc");
                Assert.Equal(9, IfcReader.Read(zip).Products.Count);
                Assert.True(IfcReader.Read(zip, null, () => true).Cancelled);
            }
            finally
            {
                File.Delete(zip);
            }
        }

        [Theory]
        [InlineData("broken.ifc", ImportLogEntryType.ParserError, "line 67: unexpected end of file")]
        [InlineData("two-storey.dwg", ImportLogEntryType.UnsupportedOperation, "format not supported: .dwg")]
        [InlineData("missing.ifc", ImportLogEntryType.CriticalError, "missing.ifc")]
        public void ReportsAnUnreadableFile(string name, ImportLogEntryType type, string message)
        {
            var model = IfcReader.Read(DataFile(name));

            Assert.True(model.Failed);
            Assert.Empty(model.Products);
            var entry = Assert.Single(model.Log);
            Assert.Equal(ImportLogEntryLevel.Error, entry.Level);
            Assert.Equal(type, entry.Type);
            Assert.Contains(message, entry.Message);
        }

        [Fact]
        public void MapsHierarchyClassesAndProperties()
        {
            var model = IfcReader.Read(DataFile("two-storey.ifc"));

            Assert.Equal(new[]
            {
                "Sample project>Site IfcSpatialHierarchy", "Site>Building IfcSpatialHierarchy",
                "Building>Level 1 IfcSpatialHierarchy", "Building>Level 2 IfcSpatialHierarchy",
                "Level 1>Wall A IfcSpatialContainment", "Level 1>Wall B IfcSpatialContainment",
                "Level 1>S\u00e4ule C1 IfcSpatialContainment", "Level 2>Floor slab IfcSpatialContainment",
            }, model.Relationships.Select(r => r.Parent.Name + ">" + r.Child.Name + " " + r.Type));
            Assert.Equal(new List<ReferenceObjectTypeIfc>
            {
                ReferenceObjectTypeIfc.Project, ReferenceObjectTypeIfc.Site, ReferenceObjectTypeIfc.Building, ReferenceObjectTypeIfc.BuildingStorey,
                ReferenceObjectTypeIfc.BuildingStorey, ReferenceObjectTypeIfc.WallStandardCase, ReferenceObjectTypeIfc.Wall,
                ReferenceObjectTypeIfc.Column, ReferenceObjectTypeIfc.Slab,
            }, model.Products.Select(p => p.Type).ToList());
            Assert.Equal(ReferenceObjectTypeIfc.Slab, IfcClassMap.ToReferenceObjectType("IfcSlabStandardCase"));
            Assert.Equal(ReferenceObjectTypeIfc.FlowSegment, IfcClassMap.ToReferenceObjectType("IFCPIPESEGMENT"));
            Assert.Equal(ReferenceObjectTypeIfc.Product, IfcClassMap.ToReferenceObjectType("IFCNEWTHING"));

            var wallA = model.Products.Single(p => p.Name == "Wall A");
            Assert.Equal("1WALLA0000000000000000", wallA.GlobalId);
            Assert.Equal(new Guid("6029554a-0000-0000-0000-000000000000"), wallA.Guid);
            var pset = Assert.Single(wallA.PropertySets);
            Assert.Equal("Pset_WallCommon", pset.Name);
            Assert.Equal(new object[] { true, "EI 60" }, pset.Properties.Select(p => p.Value));
            Assert.Equal(new[] { "IFCBOOLEAN", "IFCLABEL" }, pset.Properties.Select(p => p.ValueType));
            var slabSet = Assert.Single(model.Products.Single(p => p.Name == "Floor slab").PropertySets);
            Assert.Equal(new object[] { 0.0, "Slab 'S1'" }, slabSet.Properties.Select(p => p.Value));
            Assert.All(model.Products.Where(p => p.HasSolid), p => Assert.Single(p.PropertySets));
        }
    }
}
