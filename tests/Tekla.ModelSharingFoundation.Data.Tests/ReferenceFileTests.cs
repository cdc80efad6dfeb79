/*
 * Drives the reference-file manager with minimal files written into a fresh temporary folder.
 * xUnit constructs the class anew for every test, so each test gets its own folder, and Dispose
 * deletes it with its contents. The written text is an exchange file with no data, so an .ifc
 * loads with nothing in it. Other cases show how the manager reports an extension no plug-in
 * handles and a manager with no plug-ins.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tekla.ModelSharingFoundation.Data.Tests
{
    public class ReferenceFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ReferenceFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name)
        {
            string path = Path.Combine(folder, name);
            // The same text is written whatever the extension, so the outcome of a load depends
            // only on the file name and on the plug-ins present.
            File.WriteAllText(path, "ISO-10303-21;\nEND-ISO-10303-21;\n");
            return path;
        }

        [Fact]
        public void AnIfcFileLoadsThroughTheManagerAndUnloads()
        {
            string path = WriteFile("model.ifc");
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                ReferenceFile referenceFile = manager.LoadReferenceFile(path);

                Assert.Equal(ProgressStatus.Loaded, referenceFile.ProgressStatus);
                Assert.Equal(path, referenceFile.FileName);
                Assert.Empty(referenceFile.ReferenceObjectCollection);
                Assert.Empty(referenceFile.ImportLogEntryCollection);
                Assert.Empty(referenceFile.HierarchyRelationshipCollection);
                Assert.Empty(referenceFile.AttributeCollection);
                // The registry supplies exactly one plug-in, named IFC.
                Assert.Equal("IFC", manager.PlugInCollection.Single().Name);
                // A load that has already finished has nothing to cancel, so CancelLoading returns
                // false.
                Assert.False(referenceFile.CancelLoading());

                // The caller disposes again after unloading, as the model file loader does.
                manager.UnloadReferenceFile(referenceFile);
                referenceFile.Dispose();
            }
        }

        [Fact]
        public void AnUnknownFormatFailsWithAnImportLogEntry()
        {
            string path = WriteFile("model.skp");
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                ReferenceFile referenceFile = manager.LoadReferenceFile(path);

                Assert.Equal(ProgressStatus.Failed, referenceFile.ProgressStatus);
                ImportLogEntry entry = referenceFile.ImportLogEntryCollection.Single();
                // The failure concerns the file as a whole, so no reference object is attached,
                // and the file path serves as the native id.
                Assert.Null(entry.ReferenceObject);
                // An unknown extension gives Unsupported and BadStreamClass, whereas an .ifc with
                // no plug-ins, tested below, gives an Error.
                Assert.Equal(ImportLogEntryLevel.Unsupported, entry.Level);
                Assert.Equal(ImportLogEntryType.BadStreamClass, entry.Type);
                Assert.Equal(path, entry.NativeId);
                Assert.Contains(".skp", entry.DetailedInformation);
            }
        }

        [Fact]
        public void WithoutPlugInsNothingLoads()
        {
            using (var manager = new ReferenceFileManager())
            {
                // Without AddPlugInsFromRegistry the collection stays empty, yet loading still
                // returns a file marked Failed instead of throwing.
                ReferenceFile referenceFile = manager.LoadReferenceFile(WriteFile("model.ifc"));

                Assert.Empty(manager.PlugInCollection);
                Assert.Equal(ProgressStatus.Failed, referenceFile.ProgressStatus);
                Assert.Equal(ImportLogEntryLevel.Error, referenceFile.ImportLogEntryCollection.Single().Level);
            }
        }
    }
}
