using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.SchemaConverter.V1ToV2;

namespace Tekla.Reviewer.SchemaConverter
{
    /// <summary>
    /// Converts a project folder in place, step by step, up to the current schema version. The app
    /// converts through ConvertProject, which first keeps a backup copy of the folder.
    /// </summary>
    [Export(typeof(IConversionManager))]
    public sealed class ConversionManager : IConversionManager
    {
        public int LatestVersion
        {
            get { return Primitive.CurrentSchemaVersion; }
        }

        public void Convert(string projectFolder, int targetVersion, Action<ConversionProgressEventArgs> onProgress)
        {
            string folder = Path.GetFullPath(projectFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The project file is named by the project's short identifier, like its folder.
            string projectFile = Path.Combine(folder, Path.GetFileName(folder));
            XDocument project = XDocument.Load(projectFile);
            XElement schemaVersion = project.Root.Element("SchemaVersion");
            // As when the app reads the file, a missing version means the current one.
            int version = schemaVersion == null ? Primitive.CurrentSchemaVersion : (int)schemaVersion;

            if (version < 2 && targetVersion >= 2)
            {
                var identifierConverter = new IdentifierConverter();
                identifierConverter.Initialize(folder, onProgress, CancellationToken.None);
                ProjectDataConverter.Convert(folder, identifierConverter, onProgress);
            }

            // The later versions only add fields that read back with their defaults, so the
            // steps after V1ToV2 change nothing but the version.
            if (version < targetVersion)
            {
                project.Root.SetElementValue("SchemaVersion", targetVersion);
                project.Save(projectFile);
            }
        }

        public void ConvertProject(Project project)
        {
            string folder = project.DirectoryPath;
            CopyDirectory(folder, Project.GetBackupPath(folder));

            Task task = null;
            task = new Task(() => Convert(folder, LatestVersion, e =>
                {
                    var handler = ConversionInProgress;
                    if (handler != null)
                    {
                        handler(this, new Reviewer.ConversionProgressEventArgs(project, task, e.Message));
                    }
                }));
            // The caller opens the project right after this returns, so the conversion runs to its
            // end here; a failure is rethrown by Wait.
            task.RunSynchronously();
            task.Wait();

            project.SchemaVersion = LatestVersion;
            var completed = ConversionCompleted;
            if (completed != null)
            {
                completed(this, new ConversionCompletedEventArgs(project));
            }
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }

            foreach (string directory in Directory.GetDirectories(source))
            {
                CopyDirectory(directory, Path.Combine(target, Path.GetFileName(directory)));
            }
        }

        public event EventHandler<ConversionCompletedEventArgs> ConversionCompleted;

        public event EventHandler<Reviewer.ConversionProgressEventArgs> ConversionInProgress;
    }
}
