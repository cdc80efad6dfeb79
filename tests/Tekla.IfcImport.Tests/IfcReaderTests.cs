/*
 * Exercises the IFC import two ways. The reference-file manager exposes the objects, layers,
 * hierarchy and attributes of a loaded file. IfcReader.Read returns a model with products, units,
 * layers, a log and flags for failure and cancellation. WithSample opens the two-storey sample,
 * runs a callback on the loaded file and disposes both file and manager afterwards, so the
 * callback must take out everything it needs before returning. Names maps each object to the name
 * on its product attribute, so assertions can refer to objects by name.
 */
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

        private static void AssertBox(double[] actual, params double[] expected)
        {
            // Values are compared pairwise within 1e-6, and Zip pairs them only up to the shorter
            // array. On failure the message lists the actual values.
            Assert.True(expected.Zip(actual, (e, a) => Math.Abs(e - a) < 1e-6).All(ok => ok), string.Join(" ", actual));
        }

        private static T WithSample<T>(Func<ReferenceFile, T> read)
        {
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                using (ReferenceFile file = manager.LoadReferenceFile(DataFile("two-storey.ifc")))
                    return read(file);
            }
        }

        private static Dictionary<ReferenceObject, string> Names(ReferenceFile file)
        {
            return file.AttributeCollection.Where(a => a.AttributeValue is Ifc2X3Product)
                .ToDictionary(a => a.ReferenceObject, a => ((Ifc2X3Product)a.AttributeValue).Name);
        }

        [Fact]
        public void LoadsTheTwoStoreySampleThroughTheManager()
        {
            WithSample(file =>
            {
                Assert.Equal(ProgressStatus.Loaded, file.ProgressStatus);
                Assert.Equal(100, file.ProgressPercentage);
                Assert.Empty(file.ImportLogEntryCollection);
                var names = Names(file);
                // The objects come out in this order, from the project down to the slab. The
                // column's name holds a non-ASCII character to check that text decoding keeps it.
                Assert.Equal(new[] { "Sample project", "Site", "Building", "Level 1", "Level 2", "Wall A", "Wall B", "S\u00e4ule C1", "Floor slab" },
                    file.ReferenceObjectCollection.Select(o => names[o]));
                var boxes = file.ReferenceObjectCollection.ToDictionary(o => names[o], o => new[]
                    { o.BoundingBox.Min.X, o.BoundingBox.Min.Y, o.BoundingBox.Min.Z, o.BoundingBox.Max.X, o.BoundingBox.Max.Y, o.BoundingBox.Max.Z });
                AssertBox(boxes["Wall A"], 0, 0, 0, 6000, 200, 3000);
                AssertBox(boxes["Wall B"], 6000, 0, 0, 6200, 4000, 3000);
                AssertBox(boxes["S\u00e4ule C1"], 2850, 1850, 0, 3150, 2150, 3000);
                AssertBox(boxes["Floor slab"], 0, 0, 3000, 6200, 4000, 3200);
                // The storey's box shrinks to a single point at its elevation of 3000.
                AssertBox(boxes["Level 2"], 0, 0, 3000, 0, 0, 3000);
                Assert.Equal(new[] { "A-WALL", "S-STRUCTURE" }, file.LayerCollection);
                // Only the four building elements have a layer entry, and the spatial objects
                // carry none.
                Assert.Equal(new[] { "Wall A A-WALL", "Wall B A-WALL", "S\u00e4ule C1 S-STRUCTURE", "Floor slab S-STRUCTURE" },
                    file.ReferenceObjectLayerCollection.Select(l => names[l.Key] + " " + l.Value));
                return 0;
            });

            var model = IfcReader.Read(DataFile("two-storey.ifc"));
            // A length unit factor of 0.001 matches the millimetre coordinates checked above.
            Assert.Equal(0.001, model.LengthUnit);
            // LayerCollection above holds only names, so visibility is read from the reader's
            // layers.
            Assert.False(model.Layers[1].Visible);
            // An .ifczip archive holding the same file under a unique temporary name must yield
            // all nine products. The finally block removes the archive even when an assertion
            // fails.
            var zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ifczip");
            try
            {
                using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                    archive.CreateEntryFromFile(DataFile("two-storey.ifc"), "two-storey.ifc");
                Assert.Equal(9, IfcReader.Read(zip).Products.Count);
                // A cancel callback that always returns true stops the read, and the model reports
                // Cancelled.
                Assert.True(IfcReader.Read(zip, null, () => true).Cancelled);
            }
            finally
            {
                File.Delete(zip);
            }
        }

        [Fact]
        public void ABrokenFileFailsWithAnImportLogEntry()
        {
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                using (ReferenceFile file = manager.LoadReferenceFile(DataFile("broken.ifc")))
                {
                    Assert.Equal(ProgressStatus.Failed, file.ProgressStatus);
                    Assert.Empty(file.ReferenceObjectCollection);
                    ImportLogEntry entry = file.ImportLogEntryCollection.Single();
                    Assert.Equal(ImportLogEntryLevel.Error, entry.Level);
                    Assert.Equal(ImportLogEntryType.InvalidData, entry.Type);
                    // Through the manager the parser's message becomes the detailed information,
                    // with the type InvalidData. The reader's own log, checked below, classes the
                    // same file as ParserError.
                    Assert.Equal("line 67: unexpected end of file", entry.DetailedInformation);
                }
            }
        }

        [Theory]
        [InlineData("broken.ifc", ImportLogEntryType.ParserError, "line 67: unexpected end of file")]
        [InlineData("two-storey.dwg", ImportLogEntryType.UnsupportedOperation, "format not supported: .dwg")]
        [InlineData("missing.ifc", ImportLogEntryType.CriticalError, "missing.ifc")]
        public void TheReaderReportsAnUnreadableFile(string name, ImportLogEntryType type, string message)
        {
            var model = IfcReader.Read(DataFile(name));

            // Every unreadable case, whatever its entry type, fails with exactly one error entry
            // and no products. A missing file is reported in the log rather than thrown.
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
            WithSample(file =>
            {
                var names = Names(file);
                Assert.Equal(new[]
                {
                    "Sample project>Site", "Site>Building", "Building>Level 1", "Building>Level 2",
                    "Level 1>Wall A", "Level 1>Wall B", "Level 1>S\u00e4ule C1", "Level 2>Floor slab",
                }, file.HierarchyRelationshipCollection.Select(r => names[r.Parent] + ">" + names[r.Child]));
                // Distinct keeps the order of first appearance, so spatial-hierarchy links must
                // come before containment links in the collection.
                Assert.Equal(new List<HierarchyRelationshipType> { HierarchyRelationshipType.IfcSpatialHierarchy, HierarchyRelationshipType.IfcSpatialContainment },
                    file.HierarchyRelationshipCollection.Select(r => r.RelationshipType).Distinct().ToList());
                // Through the manager the project maps to Unknown, while the reader's products
                // below give it Project. Wall A maps to the standard-case wall and Wall B to the
                // plain wall.
                Assert.Equal(new List<string> { "Unknown", "Site", "Building", "BuildingStorey", "BuildingStorey", "WallStandardCase", "Wall", "Column", "Slab" },
                    file.ReferenceObjectCollection.Select(o => o.ReferenceObjectClass.TypeInFormat.ToString()).ToList());
                var wallA = names.Single(n => n.Value == "Wall A").Key;
                Assert.Equal("1WALLA0000000000000000", wallA.ReferenceObjectGuid.AsIfcString());
                // ToGuid is checked on the same compact string that AsIfcString produced for Wall
                // A.
                Assert.Equal(new Guid("6029554a-0000-0000-0000-000000000000"), IfcGuid.ToGuid("1WALLA0000000000000000"));
                var pset = (Ifc2X3PropertySet)file.AttributeCollection.Single(a => a.ReferenceObject == wallA && a.AttributeValue is Ifc2X3PropertySet).AttributeValue;
                Assert.Equal("Pset_WallCommon", pset.Name);
                // The logical and the string come back in property order as typed values, not as
                // text.
                Assert.Equal(new object[] { Ifc2X3Logical.True, "EI 60" }, pset.Properties.Cast<Ifc2X3PropertySingleValue>().Select(p => p.Value));
                Assert.Equal(4, file.AttributeCollection.Count(a => a.AttributeValue is Ifc2X3PropertySet));
                var history = ((Ifc2X3Product)file.AttributeCollection.First(a => a.ReferenceObject == wallA && a.AttributeValue is Ifc2X3Product).AttributeValue).OwnerHistory;
                // The person id and the last-modified date are absent from the sample and come
                // back as null rather than as defaults.
                Assert.Equal(new object[] { null, "Sample Office", "Sample", "1.0", Ifc2X3OwnerHistoryChangeAction.Added, new DateTime(2024, 5, 2, 10, 0, 0), null },
                    new object[] { history.OwningUser.ThePerson.Id, history.OwningUser.TheOrganization.Name, history.OwningApplication.ApplicationFullName,
                        history.OwningApplication.Version, history.ChangeAction, history.CreationDate, history.LastModifiedDate });
                return 0;
            });

            var model = IfcReader.Read(DataFile("two-storey.ifc"));
            // The slab's string property keeps its embedded single quotes after parsing.
            Assert.Equal(new object[] { 0.0, "Slab 'S1'" }, model.Products.Last().PropertySets.Single().Properties.Select(p => p.Value));
            Assert.Equal(ReferenceObjectTypeIfc.Project, model.Products[0].Type);
            // Subtypes map to their base type: the standard-case member to Member, and the duct
            // segment, spelled in upper case, to FlowSegment. An unknown class falls back to the
            // generic Product.
            Assert.Equal(ReferenceObjectTypeIfc.Member, IfcClassMap.ToReferenceObjectType("IfcMemberStandardCase"));
            Assert.Equal(ReferenceObjectTypeIfc.FlowSegment, IfcClassMap.ToReferenceObjectType("IFCDUCTSEGMENT"));
            Assert.Equal(ReferenceObjectTypeIfc.Product, IfcClassMap.ToReferenceObjectType("IFCNEWTHING"));
        }
    }
}
