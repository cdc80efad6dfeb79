/*
 * Stages files in an "incoming" subfolder of a project directory and later imports them into the
 * active project. The Queue methods only copy bytes into that folder. The actual import runs when
 * ModelParts raises Ready: the handler subscribed in OnImportsSatisfied passes the active project
 * to Import. Import brings in the queued note files and deletes each one once its import succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;
using P = Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Projects
{
    [Export(typeof(LazyImporter))]
    public class LazyImporter : IPartImportsSatisfiedNotification
    {
        private const string LazyImportFolderName = "incoming";

        [Import(typeof(IProjects))]
        public IProjects Projects { get; set; }

        [Import(typeof(IImporting))]
        public IImporting Importer { get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        /// <summary>
        /// The stream is opened here and disposed after QueueStream has copied its bytes.
        /// </summary>
        public void QueueFile(string path, string targetProject)
        {
            using (Stream stream = File.OpenRead(path))
            {
                QueueStream(stream, path, targetProject);
            }
        }

        public void QueueFiles(IEnumerable<string> paths, string targetProject)
        {
            // Files are queued in order, and the first failure ends the loop. Files already copied
            // stay queued.
            foreach (var path in paths)
            {
                QueueFile(path, targetProject);
            }
        }

        public void QueueStreams(IEnumerable<Tuple<Stream, string>> streams, string targetProject)
        {
            foreach (var streamEntry in streams)
            {
                QueueStream(streamEntry.Item1, streamEntry.Item2, targetProject);
            }
        }

        /// <summary>
        /// Only the file name of filePath is kept. For example, "C:\a\b.xml" lands as
        /// "&lt;targetProject&gt;\incoming\b.xml", so two sources with the same name overwrite each
        /// other. The stream must support Seek and Length.
        /// </summary>
        public void QueueStream(Stream stream, string filePath, string targetProject)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }

            string incomingFolder = System.IO.Path.Combine(targetProject, LazyImportFolderName);
            if (!Directory.Exists(incomingFolder))
            {
                Directory.CreateDirectory(incomingFolder);
            }

            string targetFileName = System.IO.Path.GetFileName(filePath);
            if (string.IsNullOrEmpty(targetFileName))
            {
                throw new ArgumentNullException();
            }

            string targetFile = System.IO.Path.Combine(incomingFolder, targetFileName);

            // Resetting the attributes first lets a read-only copy be deleted and replaced.
            if (File.Exists(targetFile))
            {
                File.SetAttributes(targetFile, FileAttributes.Normal);
                File.Delete(targetFile);
            }

            // Rewinding means a stream that has already been read still copies from its start.
            stream.Seek(0, SeekOrigin.Begin);
            byte[] data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);

            File.WriteAllBytes(targetFile, data);
        }

        private void Import(P.Project project, Action<System.ComponentModel.ProgressChangedEventArgs> onProgressChanged,
            CancellationToken cancellationToken)
        {
            if (project == null)
            {
                return;
            }

            string incomingFolder = System.IO.Path.Combine(project.DirectoryPath, LazyImportFolderName);
            if (!Directory.Exists(incomingFolder))
            {
                return;
            }

            // The same array is passed to every import call in the loop below.
            ImportException[] forcedImportExceptions = new ImportException[] { new TargetProjectException() };

            foreach (var file in Directory.GetFiles(incomingFolder))
            {
                try
                {
                    // Files of any other imported type are left in the folder untouched.
                    if (Importer.GetImportedType(file) == typeof(Note))
                    {
                        Importer.Import(file, project, onProgressChanged, cancellationToken, forcedImportExceptions);
                        // The file is deleted only after Import returns without throwing, so a
                        // file that fails stays queued for the next Ready event. Only
                        // ContentCompatibilityException is caught and logged; any other exception
                        // ends the loop.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }
                catch (ContentCompatibilityException cce)
                {
                    Logger.LogException(cce);
                }
            }
        }

        public void OnImportsSatisfied()
        {
            // MEF calls OnImportsSatisfied after setting the imports, so ModelParts is available
            // here. The handler runs again on each Ready event.
            ModelParts.Ready += new EventHandler((obj, projectEventArg) =>
            {
                // With CancellationToken.None and a null progress callback, nothing started here
                // can cancel the import or report its progress.
                var cancellationToken = CancellationToken.None;

                try
                {
                    Import(ProjectManagement.ActiveProject.Project, null, cancellationToken);
                }
                catch (AggregateException ae)
                {
                    // Cancellations inside the aggregate are ignored, and any other inner error is
                    // thrown again.
                    ae.Handle(error =>
                    {
                        if (error is OperationCanceledException)
                        {
                            return true;
                        }

                        throw error;
                    });
                }
            });
        }
    }
}
