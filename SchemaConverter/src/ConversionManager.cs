using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.IfcParser;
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

            // Past V1ToV2 the later versions add fields that read back with their defaults, and the
            // fingerprint links the app looks models up by.
            if (version < targetVersion)
            {
                AddFingerprintLinks(folder, (string)project.Root.Element("Owner"));
                project.Root.SetElementValue("SchemaVersion", targetVersion);
                project.Save(projectFile);
            }
        }

        public void ConvertProject(Project project)
        {
            string folder = project.DirectoryPath;
            string backup = Project.GetBackupPath(folder);
            CopyDirectory(folder, backup);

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
            // end here; a failure puts the backup back and is rethrown by Wait.
            task.RunSynchronously();
            try
            {
                task.Wait();
            }
            catch
            {
                Directory.Delete(folder, true);
                CopyDirectory(backup, folder);
                throw;
            }

            project.SchemaVersion = LatestVersion;
            var completed = ConversionCompleted;
            if (completed != null)
            {
                completed(this, new ConversionCompletedEventArgs(project));
            }
        }

        /// <summary>
        /// The app finds the models of a snapshot or view through a "modelfingerprints" link from each
        /// model reference to the fingerprint of its file's header; models without one get it.
        /// </summary>
        private static void AddFingerprintLinks(string folder, string owner)
        {
            string modelReferences = Path.Combine(folder, ModelFile.LibraryName);
            string links = Path.Combine(folder, Link.LibraryName);
            if (!Directory.Exists(modelReferences))
            {
                return;
            }

            Directory.CreateDirectory(links);
            var linked = new HashSet<string>(Directory.GetFiles(links).Select(XDocument.Load)
                .Where(link => (string)link.Root.Element("TypeName") == LinkTypeNames.ModelFingerprints)
                .Select(link => (string)link.Root.Element("From")));
            var serializer = new XmlSerializer(typeof(Link));
            foreach (var model in Directory.GetFiles(modelReferences).Select(file => new V1ToV2.Model(folder, file)))
            {
                string fingerprint = File.Exists(model.Location) ? new IfcHeaderParser(model.Location).Hashcode : null;
                if (linked.Contains(model.Identifier) || string.IsNullOrEmpty(fingerprint))
                {
                    continue;
                }

                var link = new Link { Owner = owner, TypeName = LinkTypeNames.ModelFingerprints, From = model.Identifier, To = new[] { fingerprint } };
                using (var stream = File.Create(Path.Combine(links, link.ShortIdentifier)))
                {
                    serializer.Serialize(stream, link);
                }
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
