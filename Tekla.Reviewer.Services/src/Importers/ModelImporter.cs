/*
 * Turns one model file on disk into a new review project, and only when no project is active.
 * Import checks the path and active-project state, creates and names the project, and copies the
 * file into its files directory under a generated name. It then saves three stores in order: the
 * model files, a dated model group, and links from project to group, group to file, and file to
 * its model identifier. The project is reloaded from disk and returned. Stream input is not
 * handled: type detection yields null and stream imports throw.
 */
namespace Tekla.Reviewer.Services.Importers
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Microsoft.VisualBasic.FileIO;

    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Primitives.Logic.Libraries;
    using Tekla.Reviewer.Resources;

    [Export(typeof(IFileImporter))]
    public sealed class ModelImporter : IFileImporter, IImporting
    {
        [Import(typeof(IProjects))]
        public IProjects Projects { private get; set; }

        /// <summary>
        /// Detection is by extension only and the file is never opened, so a missing file with a
        /// supported extension still reports Project.
        /// </summary>
        public Type GetImportedType(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!ModelFile.IsSupportedExtension(path))
            {
                return null;
            }

            return typeof(Project);
        }

        public Type GetImportedType(Stream stream)
        {
            return null;
        }

        public Project Import(string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged = null, params ImportException[] bypassExceptions)
        {
            return Import(path, project, onProgressChanged, CancellationToken.None, bypassExceptions);
        }

        public Project Import(string path, Project project, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ImportException(new ArgumentException("Path is null or empty", "path"));
            }

            // With the next check, this only lets a null target through: with no active project
            // any non-null project differs from it and fails here, and with an active project the
            // next check fails.
            if (Projects.ActiveProject != project && project != null)
            {
                throw new ImportException(new TargetProjectException());
            }

            if (Projects.ActiveProject != null)
            {
                throw new ImportException(new ActiveProjectException());
            }

            var newProject = new Project { Name = Projects.CreateName(System.IO.Path.GetFileNameWithoutExtension(path), " {0}") };

            project = newProject;

            Projects.Create(project);
            // The copy gets a generated name, while the source name and path are kept on the
            // ModelFile below.
            string newFileName = GetNewFileNameForModelFile(path);

            string newFilePath = System.IO.Path.Combine(project.FilesDirectoryPath, newFileName);
            // AllDialogs lets the system show its own progress and error dialogs while copying.
            FileSystem.CopyFile(path, newFilePath, UIOption.AllDialogs);
            var modelFile = new ModelFile(newFilePath)
            {
                Owner = project.Owner,
                OriginalLocation = path,
                Timestamp = File.GetLastWriteTimeUtc(path),
                Name = System.IO.Path.GetFileName(path)
            };

            var modelFiles = new ModelFiles(project.DirectoryPath);
            modelFiles.Add(modelFile);
            modelFiles.Save();

            var modelGroups = new ModelGroups(project.DirectoryPath);
            var modelGroup = new ModelGroup
            {
                Owner = project.Owner,
                Name = string.Format(Application.Current.FindStringResource("ModelImporter.ImportedOn"), DateTime.Today.ToShortDateString())
            };
            modelGroups.Add(modelGroup);
            modelGroups.Save();

            var links = new Links(project.DirectoryPath);
            // The links read identifiers from the collections, so the files and group must be
            // added first; the group-to-files link starts at the first group in the collection.
            var projectToModelsGroupsLink = new Link
            {
                Owner = project.Owner,
                TypeName = LinkTypeNames.ModelGroups,
                From = Primitives.Project.CurrentProjectIdentifier,
                To = modelGroups.Select(m => m.Identifier).ToArray()
            };
            links.Add(projectToModelsGroupsLink);
            var groupToModelFiles = new Link
            {
                Owner = project.Owner,
                TypeName = LinkTypeNames.ModelFiles,
                From = modelGroups.First().Identifier,
                To = modelFiles.Select(m => m.Identifier).ToArray()
            };
            links.Add(groupToModelFiles);
            var modelFingerPrintLink = new Link
            {
                Owner = project.Owner,
                TypeName = LinkTypeNames.ModelFingerprints,
                From = modelFile.Identifier,
                To = new[] { modelFile.ModelIdentifier }
            };
            links.Add(modelFingerPrintLink);
            links.Save();

            // The project is loaded back from its directory under the file-name part of
            // ShortIdentifier, so the caller gets the stored state rather than the object built
            // here.
            return Projects.Load(System.IO.Path.Combine(project.DirectoryPath, System.IO.Path.GetFileName(project.ShortIdentifier)));
        }

        /// <summary>
        /// Example: "plant.tczip" gives ".tczip", which is replaced so the result is a new
        /// ModelFile identifier's file-name part plus ".ifczip"; "plant.ifc" keeps ".ifc". The test
        /// is case-sensitive, so ".TCZIP" is kept as it is.
        /// </summary>
        public static String GetNewFileNameForModelFile(String path)
        {
            String extension = System.IO.Path.GetExtension(System.IO.Path.GetFileName(path));
            if (extension.Equals(".tczip"))
            {
                extension = ".ifczip";
            }

            string fileNameNew = System.IO.Path.GetFileName(Primitive.CreateIdentifier(ModelFile.LibraryName)) + extension;
            return fileNameNew;
        }
        public Project Import(Stream stream, Project project, string originPath, Action<ProgressChangedEventArgs> onProgressChanged = null, params ImportException[] bypassExceptions)
        {
            throw new ImportException(new NotSupportedException("This type of importing is not supported in this importer."));
        }

        public Project Import(Stream stream, Project project, string originPath, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions)
        {
            throw new ImportException(new NotSupportedException("This type of importing is not supported in this importer."));
        }
    }
}
