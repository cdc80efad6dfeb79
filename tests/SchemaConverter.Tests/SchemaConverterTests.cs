using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace SchemaConverter.Tests
{
    /// <summary>
    /// Runs SchemaConverter.exe as a user does, on a copy of a version 1 project holding a small IFC model.
    /// </summary>
    public class SchemaConverterTests
    {
        private const string ProjectId = "7d4a2c1e-0b3f-4c55-9a61-2f8e5d3b9c10";
        private const string Model = "project://modelreferences/5b1f0a34-8c2d-4e6f-9a1b-3c5d7e9f1a2b";

        [Fact]
        public void WithoutArgumentPrintsUsage()
        {
            var run = Run();

            Assert.Equal(0, run.ExitCode);
            Assert.Contains("(up to version 5)", run.Output);
            Assert.Contains("Usage: SchemaConverter.exe <project_folder>", run.Output);
        }

        [Fact]
        public void Version1ProjectIsConvertedInPlace()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), ProjectId);
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Version1", ProjectId), folder);

            var run = Run(folder);

            Assert.True(run.ExitCode == 0, run.Output + run.Error);
            Assert.Contains("Conversion completed.", run.Output);
            Assert.Equal("5", Read(folder, ProjectId, "SchemaVersion").Single());
            // Object ids: the UUID text of v1 becomes the IFC GlobalId.
            Assert.Equal(new[] { Model + "/1Column000000000000000", Model + "/3Beam00000000000000000" }, Read(folder, "links/4a8d1f3e-6b2c-4e97-a053-1d7f9c2b8e64", "To"));
            Assert.Equal(new[] { "project://snapshots/9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37" }, Read(folder, "links/6e0b3c7a-9d4f-4a21-8f65-2b1d0e9c7a53", "To"));
            // Masks: v1 bits follow the sorted ids of the objects with a box (column, wall, beam); v2 bits
            // follow all sorted v2 ids (storey, column, wall, beam, project).
            string snapshot = "snapshots/9e2b4d61-3a7c-4f18-b5e0-6d1c8a2f4b37";
            Assert.Equal(new[] { Base64(0x0A) }, Read(folder, snapshot, "VisibleParts"));
            Assert.Equal(new[] { Base64(0x04) }, Read(folder, snapshot, "SelectedParts"));
            Assert.Equal(new[] { Base64(0x08) }, Read(folder, snapshot, "HighlightedParts"));
            Assert.Equal(new[] { Base64(0x0E) }, Read(folder, "views/c3f7a902-5e1d-4b6a-8c24-7f9b0e3d5a18", "VisibleParts"));
        }

        [Fact]
        public void MissingFolderFailsWithExitCode2()
        {
            var run = Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

            Assert.Equal(2, run.ExitCode);
            Assert.Contains("Conversion failed with error: ", run.Error);
            Assert.DoesNotContain("Conversion completed.", run.Output);
        }

        private static (int ExitCode, string Output, string Error) Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SchemaConverter.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, string.Join(" ", (mono ? new[] { exe } : new string[0]).Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output, error.Result);
            }
        }

        private static string[] Read(string folder, string file, string element)
        {
            XElement found = XDocument.Load(Path.Combine(folder, file)).Root.Element(element);
            return found.HasElements ? found.Elements().Select(e => e.Value).ToArray() : new[] { found.Value };
        }

        private static string Base64(byte mask)
        {
            return Convert.ToBase64String(new[] { mask });
        }

        private static void Copy(string source, string target)
        {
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
