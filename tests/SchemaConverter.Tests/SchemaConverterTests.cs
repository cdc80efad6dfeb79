/*
 * Runs SchemaConverter.exe in a child process, through mono when the tests themselves run on Mono,
 * and checks its exit codes and output. With no argument it prints usage text. A missing folder
 * gives exit code 2. A copied version 1 sample project is upgraded in place to version 5, with
 * object ids, visibility masks and model fingerprints rewritten. Two tests instead call
 * ConversionManager inside a fresh AppDomain whose XDG_DATA_HOME points at a temporary folder.
 * They check the backup the conversion leaves and that a failed, half-done conversion is rolled
 * back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.IfcParser;
using Tekla.Reviewer.SchemaConverter;
using Xunit;

namespace SchemaConverter.Tests
{
    /// <summary>
    /// Runs SchemaConverter.exe as a user does, on a copy of a version 1 project holding a small IFC model.
    /// </summary>
    public class SchemaConverterTests
    {
        /// <summary>
        /// Both the sample project's folder and its project file are named with this id.
        /// </summary>
        private const string ProjectId = "7d4a2c1e-0b3f-4c55-9a61-2f8e5d3b9c10";
        /// <summary>
        /// Model reference that prefixes the converted part ids.
        /// </summary>
        private const string Model = "project://modelreferences/5b1f0a34-8c2d-4e6f-9a1b-3c5d7e9f1a2b";

        [Fact]
        public void WithoutArgumentPrintsUsage()
        {
            var run = Run();

            Assert.Equal(0, run.ExitCode);
            // The usage text names the highest schema version the tool converts to, which the
            // converted projects below reach.
            Assert.Contains("(up to version 5)", run.Output);
            Assert.Contains("Usage: SchemaConverter.exe <project_folder>", run.Output);
        }

        [Fact]
        public void Version1ProjectIsConvertedInPlace()
        {
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(root, ProjectId);
            // The test works on a copy in a new temporary folder, so the sample data stays as
            // shipped.
            Copy(Source, folder);

            var run = Run(folder);
            // Read flattens each named element's children into one array, so snapshot holds three
            // masks in the order Visible, Selected, Highlighted.
            var snapshot = Read(folder, "snapshots/9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37", "VisibleParts", "SelectedParts", "HighlightedParts");
            var view = Read(folder, "views/c3f7a902-5e1d-4b6a-8c24-7f9b0e3d5a18", "VisibleParts");
            var parts = Read(folder, "links/4a8d1f3e-6b2c-4e97-a053-1d7f9c2b8e64", "To");
            var snapshots = Read(folder, "links/6e0b3c7a-9d4f-4a21-8f65-2b1d0e9c7a53", "To");
            var version = Read(folder, ProjectId, "SchemaVersion");
            // Only links whose TypeName is modelfingerprints are kept, each written as "From To".
            var fingerprints = Directory.GetFiles(Path.Combine(folder, "links")).Select(file => XDocument.Load(file).Root)
                .Where(link => (string)link.Element("TypeName") == "modelfingerprints").Select(link => (string)link.Element("From") + " " + link.Element("To").Value).ToArray();
            string header = new IfcHeaderParser(Path.Combine(folder, "files", "sample.ifc")).Hashcode;
            // Everything is read before the folder is deleted and the assertions come afterwards,
            // so a failing assertion leaves no temporary files behind.
            Directory.Delete(root, true);

            // The message of this assertion carries both output streams, so a failure shows what
            // the tool printed.
            Assert.True(run.ExitCode == 0, run.Output + run.Error);
            Assert.Contains("Conversion completed.", run.Output);
            Assert.Equal(new[] { "5" }, version);
            // Object ids: the UUID text of v1 becomes the IFC GlobalId; other links stay as they were.
            Assert.Equal(new[] { Model + "/1Column000000000000000", Model + "/3Beam00000000000000000" }, parts);
            Assert.Equal(new[] { "project://snapshots/9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37" }, snapshots);
            // Masks: v1 bits follow the sorted ids of the objects with a box (column, wall, beam); v2 bits
            // follow all sorted v2 ids, the storey's first.
            Assert.Equal(new[] { Base64(0x0A), Base64(0x04), Base64(0x08) }, snapshot);
            Assert.Equal(new[] { Base64(0x0E) }, view);
            // The app finds the snapshot's model by the fingerprint of its file's header.
            Assert.Equal(new[] { Model + " " + header }, fingerprints);
        }

        [Fact]
        public void MissingFolderFailsWithExitCode2()
        {
            // A fresh GUID under the temp folder names a folder that does not exist.
            var run = Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            Assert.Equal(2, run.ExitCode);
            // The error goes to standard error, and no completion message follows it.
            Assert.Contains("Conversion failed with error: ", run.Error);
            Assert.DoesNotContain("Conversion completed.", run.Output);
        }

        [Fact]
        public void AppConversionKeepsABackupAndReportsTheConvertedProject()
        {
            // The project root lies under the user's data folder: a new one, read by a new domain.
            string dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // The new domain gets this domain's setup, so Source resolves to the same base
            // directory there.
            AppDomain app = AppDomain.CreateDomain("app", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs the static method inside the other domain. Results come back
                // only as the string that method stores with SetData.
                app.DoCallBack(ConvertAsTheApp);
                // Both the project passed in and the one reported by ConversionCompleted are at
                // version 5.
                Assert.Equal("5 5", app.GetData("result"));
            }
            finally
            {
                // The finally block unloads the domain and restores the variable even when the
                // callback or the assertion fails.
                AppDomain.Unload(app);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }

            string projects = Path.Combine(dataHome, "Tekla", "BIMsight");
            // The converted project reads 5, while the copy kept under projects.backup still reads
            // 1.
            var versions = Read(Path.Combine(projects, "projects", ProjectId), ProjectId, "SchemaVersion")
                .Concat(Read(Path.Combine(projects, "projects.backup", ProjectId), ProjectId, "SchemaVersion"));
            Directory.Delete(dataHome, true);
            Assert.Equal(new[] { "5", "1" }, versions);
        }

        [Fact]
        public void NewMaskBitsFollowTheAppsOrderWhateverTheCulture()
        {
            // Under da-DK "aa" sorts after "z"; the app orders part ids the same on every machine.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Runs the same conversion once under each locale, which reaches the child process
            // through LC_ALL.
            var masks = new[] { "en_US.UTF-8", "da_DK.UTF-8" }.Select(culture =>
            {
                string folder = Path.Combine(root, culture, ProjectId);
                Copy(Source, folder);
                string ifc = Path.Combine(folder, "files", "sample.ifc");
                // Ordinally "1aa…" comes before "1z…", while under da-DK it comes after. A
                // culture-sensitive sort would therefore change the mask bits.
                File.WriteAllText(ifc, File.ReadAllText(ifc).Replace("1Column000000000000000", "1aaColumn0000000000000").Replace("3Beam00000000000000000", "1zBeam0000000000000000"));
                Assert.Equal(0, RunIn(culture, folder).ExitCode);
                return string.Join(" ", Read(folder, "snapshots/9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37", "VisibleParts", "SelectedParts", "HighlightedParts"));
            }).ToArray();
            Directory.Delete(root, true);

            // The masks are compared as whole joined strings.
            Assert.Equal(masks[0], masks[1]);
        }

        [Fact]
        public void FailedAppConversionLeavesTheProjectAsItWas()
        {
            string dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            AppDomain app = AppDomain.CreateDomain("app", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                app.DoCallBack(FailAsTheApp);
                // The conversion throws an AggregateException, and the project's SchemaVersion
                // stays 1.
                Assert.Equal("AggregateException 1", app.GetData("result"));
            }
            finally
            {
                AppDomain.Unload(app);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            }

            string snapshot = Path.Combine(dataHome, "Tekla", "BIMsight", "projects", ProjectId, "snapshots", "9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37");
            string converted = File.ReadAllText(snapshot);
            Directory.Delete(dataHome, true);
            // The snapshot was rewritten before the broken view was reached, yet it is back to its
            // exact original text.
            Assert.Equal(File.ReadAllText(Path.Combine(Source, "snapshots", "9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37")), converted);
        }

        private static void FailAsTheApp()
        {
            // Snapshots are rewritten before views, so a broken view fails the conversion half-way.
            var project = new Project { Identifier = Primitive.FormatIdentifier(Project.LibraryName, ProjectId), SchemaVersion = 1 };
            // Copies the sample into the project's own folder, which the test later finds under
            // dataHome/Tekla/BIMsight/projects.
            Copy(Source, project.DirectoryPath);
            // "<View>" has no closing tag, so the view cannot be parsed as XML.
            File.WriteAllText(Path.Combine(project.DirectoryPath, "views", "c3f7a902-5e1d-4b6a-8c24-7f9b0e3d5a18"), "<View>");
            // Record.Exception returns the thrown exception, or null if there was none, so the
            // callback itself never throws.
            var error = Record.Exception(() => new ConversionManager().ConvertProject(project));

            // Stores the exception's type name, or "none", followed by the version, for example
            // "AggregateException 1".
            AppDomain.CurrentDomain.SetData("result", (error == null ? "none" : error.GetType().Name) + " " + project.SchemaVersion);
        }

        private static void ConvertAsTheApp()
        {
            // The project starts at schema version 1, matching the copied sample.
            var project = new Project { Identifier = Primitive.FormatIdentifier(Project.LibraryName, ProjectId), SchemaVersion = 1 };
            Copy(Source, project.DirectoryPath);
            var manager = new ConversionManager();
            Project completed = null;
            // The handler keeps the project passed with the event, so its version can be reported.
            manager.ConversionCompleted += (s, e) => completed = e.Project;

            manager.ConvertProject(project);

            // For example "5 5" when both objects were upgraded.
            AppDomain.CurrentDomain.SetData("result", project.SchemaVersion + " " + completed.SchemaVersion);
        }

        private static string Source
        {
            // The sample lies in the test output folder under Data/Version1.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Version1", ProjectId); }
        }

        private static (int ExitCode, string Output, string Error) Run(params string[] args)
        {
            // Runs with the inherited locale.
            return RunIn(null, args);
        }

        private static (int ExitCode, string Output, string Error) RunIn(string culture, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SchemaConverter.exe");
            // The type Mono.Runtime exists only under Mono. There the exe must be launched through
            // mono, with its path as the first argument.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Each argument is wrapped in double quotes, so paths containing spaces stay whole.
            var info = new ProcessStartInfo(mono ? "mono" : exe, string.Join(" ", (mono ? new[] { exe } : new string[0]).Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // MONO_IOMAP=all lets Mono match file paths regardless of case.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (culture != null)
            {
                // The child takes its locale from LC_ALL.
                info.EnvironmentVariables["LC_ALL"] = culture;
            }

            using (var process = Process.Start(info))
            {
                // Standard error is read in the background while standard output is read here, so
                // neither pipe can fill up and stall the child.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // error.Result waits until the error stream has been read to its end.
                return (process.ExitCode, output, error.Result);
            }
        }

        private static string[] Read(string folder, string file, params string[] elements)
        {
            XElement root = XDocument.Load(Path.Combine(folder, file)).Root;
            // An element with children gives one value per child, and any other element gives its
            // own value. A missing element makes the call throw.
            return elements.Select(name => root.Element(name)).SelectMany(e => e.HasElements ? e.Elements() : new[] { e }).Select(e => e.Value).ToArray();
        }

        private static string Base64(byte mask)
        {
            // Encodes the single byte on its own, so 0x0E gives "Dg==".
            return Convert.ToBase64String(new[] { mask });
        }

        private static void Copy(string source, string target)
        {
            // Copies files first and then recurses into subfolders. File.Copy throws if a target
            // file already exists, so the target folder should be new.
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (string directory in Directory.GetDirectories(source))
            {
                Copy(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }
    }
}
