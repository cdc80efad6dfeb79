/*
 * Recognises and imports packaged project archives through TbpPackage. A path is opened and handed
 * to the stream check, which reports Project for a valid package and NotSupportedProjectFormat for
 * an incompatible version. Import unpacks the stream as a duplicate project and loads it.
 */
namespace Tekla.Reviewer.Services.Importers
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading;

    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Services.ProjectPackaging;

    [Export(typeof(IFileImporter))]
    internal class ProjectImporter : StreamImporterBase
    {
        [Import(typeof(IProjects))]
        public IProjects Projects { private get; set; }

        /// <summary>
        /// Any failure opening or checking the file is logged and reported as null; only the stream
        /// overload lets other exceptions escape.
        /// </summary>
        public override Type GetImportedType(string path)
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    return GetImportedType(fileStream);
                }
            }
            catch (Exception e)
            {
                DebugOutput.WriteLine(this, e.ToString());
            }

            return null;
        }

        public override Type GetImportedType(Stream stream)
        {
            try
            {
                return TbpPackage.IsValidPackage(stream) ? typeof(Project) : null;
            }
            catch (NotCompatibleVersionException)
            {
                return typeof(NotSupportedProjectFormat);
            }
        }

        public override Project Import(
            Stream stream, Project targetProject, string originPath, Action<System.ComponentModel.ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, params ImportException[] bypassExceptions)
        {
            if (stream == null)
            {
                throw new ImportException(new ArgumentNullException("stream"));
            }

            // Any exception from unpacking or loading is rethrown wrapped in ImportException; the
            // null check above sits outside, so it is wrapped once.
            try
            {
                string projectDirectory = TbpPackage.Import(stream, originPath, ExistingProjectAction.Duplicate, onProgressChanged, cancellationToken);

                // The project file is expected at directory\directoryName; a null directory
                // returns null rather than throwing.
                return projectDirectory != null ? Projects.Load(Path.Combine(projectDirectory, Path.GetFileName(projectDirectory))) : null;
            }
            catch (Exception exception)
            {
                throw new ImportException(exception);
            }
        }
    }
}
