/*
 * Imports and exports project packages (TBP zip files) and shows the user any error. The import
 * command raises SelectingFileToImport and then Importing on one shared SelectPathEventArgs, so
 * handlers can supply the path or cancel. It then calls Importer.Import and raises Imported with
 * the new project. The TryImport overloads import directly from a path or a stream, return the
 * project or null, and raise the same Imported event. The export command refuses projects that are
 * open, asks for a target path through SelectingFileToExport, and then calls Export(Project,
 * string, bool). That method saves an open project, raises Exporting, and runs TbpPackage.Export
 * as a task behind a progress display before it raises Exported.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

using Tekla;
using Tekla.BIM.Toolkit;
using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.Services.ProjectPackaging;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;

using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;
using Project = Tekla.Reviewer.Primitives.Project;

namespace Tekla.Reviewer.ViewModel.Projects
{
    [Export(typeof (ProjectPackaging))]
    public sealed class ProjectPackaging : BindingSource
    {
        #region Components imported by MEF

        // NOTE: Services
        [Import(typeof (IImporting))]
        public IImporting Importer { get; set; }

        /// <summary>
        /// Used only by Export(Project, string, bool), to save an open project before its folder is
        /// packaged.
        /// </summary>
        [Import(typeof (IProjects))]
        public IProjects Projects { private get; set; }

        /// <summary>
        /// Its OpenProjects list decides whether the export command refuses a project view model.
        /// </summary>
        [Import(typeof (ProjectManagement))]
        public ProjectManagement ProjectManagement { private get; set; }

        /// <summary>
        /// Shows the export task's progress; Export waits on the task only after handing it over
        /// here.
        /// </summary>
        [Import(typeof (OperationProgress))]
        public OperationProgress OperationProgress { private get; set; }

        #endregion

        /// <summary>
        /// A fixed package file name. This class reads it only to return it through
        /// SharedProjectPackageName.
        /// </summary>
        private const string SharedProjectPackageNameField = "ProjectData.tbp";

        public string SharedProjectPackageName
        {
            get
            {
                return SharedProjectPackageNameField;
            }
        }

        #region Public events

        /// <summary>
        /// Importing file or not.
        /// </summary>
        public event EventHandler<SelectPathEventArgs> SelectingFileToImport;

        /// <summary>
        /// Exporting file or not.
        /// </summary>
        public event EventHandler<ProjectPathCancelEventArgs> SelectingFileToExport;

        /// <summary>
        /// Importing is about to start, last chance to cancel.
        /// </summary>
        public event EventHandler<SelectPathEventArgs> Importing;

        /// <summary>
        /// Project has been imported.
        /// </summary>
        /// <remarks>
        /// If you are suscribing this event use async/await pattern everywhere to make sure your 
        /// code is executed on UI thread.
        /// </remarks>
        public event EventHandler<ProjectEventArgs> Imported;

        /// <summary>
        /// Exporting is about to start, last chance to cancel.
        /// </summary>
        public event EventHandler<ProjectPathCancelEventArgs> Exporting;

        /// <summary>
        /// Project has been saved to disk.
        /// </summary>
        public event EventHandler<ProjectEventArgs> Exported;

        #endregion

        #region Public methods

        /// <summary>
        /// Runs as the "ImportProject" command. A null or empty Path counts as a cancel, just like
        /// Cancel being set.
        /// </summary>
        [CommandHandler("ImportProject")]
        public void Import()
        {
            // NOTE: TBP file selection.

            var dialogData = new SelectPathEventArgs();
            Project project;
            string errorMessage;
            try
            {
                // Handlers of this event are expected to fill dialogData.Path or set Cancel. With
                // no subscribers nothing is filled in, so the import stops at the next check.
                SelectingFileToImport.Raise(this, dialogData);
                if (!dialogData.Cancel && !String.IsNullOrEmpty(dialogData.Path))
                {
                    // The same args object goes to Importing, so its handlers can still cancel or
                    // change the path. That is why the path is checked again afterwards. The
                    // import that follows uses CancellationToken.None and cannot be cancelled.
                    Importing.Raise(this, dialogData);
                    if (!dialogData.Cancel && !String.IsNullOrEmpty(dialogData.Path))
                    {
                        // NOTE: Importer can take some time to execute => wait cursor.

                        using (new WaitCursor(Cursors.AppStarting))
                        {
                            // NOTE: Import file.

                            project = Importer.Import(dialogData.Path, null, null, CancellationToken.None, new ImportException[0]);

                            // NOTE: Publish result (project imported).

                            Imported.Raise(this, new ProjectEventArgs(project));
                        }
                    }
                }
            }
            catch (Exception exception) // NOTE: Catching any errors so that something can be shown to the user, otherwise the import silently fails.
            {
                // The message is chosen from the inner exception's type. For a
                // NotCompatibleVersionException its own message is shown. For any other failure a
                // resource string is formatted with the selected path, which may be null if the
                // failure came before a path was set. The outer exception is logged in every case.
                errorMessage = String.Empty;
                if (exception.InnerException is ActiveProjectException)
                    errorMessage = Application.Current.FindStringResource("ProjectPackaging.ProjectActiveError");
                else if (exception.InnerException is NotCompatibleVersionException)
                {
                    errorMessage = exception.InnerException.Message;
                }
                else
                    errorMessage = string.Format(Application.Current.FindStringResource("ProjectPackaging.ImportProjectFailed"), dialogData.Path, Application.Current.FindStringResource("ProjectPackaging.GeneralImportFailed"));

                MessageBox.ShowError(errorMessage, "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportProjectHeader"));
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Starts the process to import project package file.
        /// </summary>
        /// <param name="path">Path to TBP zip package.</param>
        /// <param name="onProgressChanged">On progress changed action parameter.</param>
        /// <returns>Project.</returns>
        public Project TryImport(string path, Action<ProgressChangedEventArgs> onProgressChanged = null)
        {
            // Same as the token overload, but the import cannot be cancelled.
            return this.TryImport(path, onProgressChanged, CancellationToken.None);
        }


        /// <summary>
        /// Starts the process to import project package file from stream.
        /// </summary>
        /// <param name="stream">Stream with TBP zip package.</param>
        /// <param name="onProgressChanged">On progress changed action parameter.</param>
        /// <returns>Project.</returns>
        public Project TryImport(Stream stream, string originPath, Action<ProgressChangedEventArgs> onProgressChanged = null)
        {
            // Forwards with CancellationToken.None. Note that originPath moves to the last
            // position in the full overload.
            return this.TryImport(stream, onProgressChanged, CancellationToken.None, originPath);
        }

        /// <summary>
        /// Try to import project from stream
        /// </summary>
        /// <param name="stream">Stream with TBP zip package.</param>
        /// <param name="onProgressChanged">On progress changed action parameter.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Project.</returns>
        public Project TryImport(Stream stream, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken, string originPath)
        {
            Project project;
            string errorMessage;
            try
            {
                // A null result is not treated as an exception: the user gets the
                // "TbpPackage.SpecialTbpWrongLocation" message, Imported is not raised, and null
                // is returned.
                project = Importer.Import(stream, null, originPath, onProgressChanged, cancellationToken, new ImportException[0]);

                if (project != null)
                {
                    Imported.Raise(this, new ProjectEventArgs(project));
                }
                else
                {
                    MessageBox.ShowError(Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Text"), Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Title"));
                }

                return project;
            }
            catch (ImportException error)
            {
                // Only ImportException is caught, so any other exception reaches the caller. Of
                // these, only errors wrapping an ArgumentException produce a message box; others
                // are only logged, and the method returns null.
                if (error.InnerException is ArgumentException)
                {
                    // A FileStream has a file name that can go into the message. Other streams
                    // have none, so only the general text is shown. originPath is not used in the
                    // message.
                    if (stream is FileStream)
                    {
                        errorMessage = string.Format(Application.Current.FindStringResource("ProjectPackaging.ImportProjectFailed"), (stream as FileStream).Name, Application.Current.FindStringResource("ProjectPackaging.GeneralImportFailed"));
                    }
                    else
                    {
                        errorMessage = Application.Current.FindStringResource("ProjectPackaging.GeneralImportFailed");
                    }

                    MessageBox.ShowError(errorMessage, "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportProjectHeader"));
                }

                Logger.LogException(error);
            }

            return null;
        }

        /// <summary>
        /// Works like the stream overload, but the path string itself is passed into the error
        /// message.
        /// </summary>
        public Project TryImport(string path, Action<ProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            Project project;
            string errorMessage;
            try
            {
                project = Importer.Import(path, null, onProgressChanged, cancellationToken, new ImportException[0]);

                if (project != null)
                {
                    Imported.Raise(this, new ProjectEventArgs(project));
                }
                else
                {
                    MessageBox.ShowError(Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Text"), Application.Current.FindStringResource("TbpPackage.SpecialTbpWrongLocation.Title"));
                }

                return project;
            }
            catch (ImportException error)
            {
                if (error.InnerException is ArgumentException)
                {
                    errorMessage = string.Format(Application.Current.FindStringResource("ProjectPackaging.ImportProjectFailed"), path, Application.Current.FindStringResource("ProjectPackaging.GeneralImportFailed"));
                    MessageBox.ShowError(errorMessage, "Tekla BIMsight - " + Application.Current.FindStringResource("Common.ImportProjectHeader"));
                }

                Logger.LogException(error);
            }

            return null;
        }

        /// <summary>
        /// Runs as the "ExportProject" command with the project view model as its parameter. The
        /// project is read from the view model once, before any dialog, and that same instance is
        /// exported.
        /// </summary>
        [CommandHandler("ExportProject", typeof (ProjectViewModel))]
        public void Export(ProjectViewModel projectViewModel)
        {
            // NOTE: This avoids problem when project is changed => replaced in ProjectViewModel => packaging directories changes => can't be saved anymore...

            if (projectViewModel == null)
            {
                throw new ArgumentNullException("projectViewModel");
            }

            // NOTE: Exporting active project is disabled
            Project project = projectViewModel.Project;
            string msg;
            // A project that is currently open in the application cannot be exported from here.
            // The user sees an error and no path is requested.
            if (this.ProjectManagement.OpenProjects.Contains(projectViewModel))
            {
                msg = Application.Current.FindStringResource("ProjectPackaging.SavingDisabled");
                MessageBox.ShowError(msg, "Tekla BIMsight - " + Application.Current.FindStringResource("ProjectPackaging.ExportProjectHeader"));
                return;
            }

            // SelectingFileToExport handlers are expected to set Path or Cancel; a null or empty
            // path ends the export quietly.
            var dialogData = new ProjectPathCancelEventArgs(project);
            try
            {
                SelectingFileToExport.Raise(this, dialogData);
                if (!dialogData.Cancel && !string.IsNullOrEmpty(dialogData.Path))
                {
                    Export(project, dialogData.Path);
                }
            }
            catch (Exception error)
            {
                // Catches everything from the export, including non-cancellation failures rethrown
                // from the background task. The user sees the chosen path and the exception
                // message; nothing is logged here.
                string errorMessage = string.Format(Application.Current.FindStringResource("ProjectPackaging.SaveProjectFailed"), dialogData.Path, error.Message);
                MessageBox.ShowError(errorMessage, "Tekla BIMsight - " + Application.Current.FindStringResource("ProjectPackaging.ExportProjectHeader"));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Also callable directly, without the open-project check. The shared flag is passed
        /// unchanged to TbpPackage.Export.
        /// </summary>
        public void Export(Project project, string pathToFile, bool shared = false)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            if (pathToFile == null)
            {
                throw new ArgumentNullException("pathToFile");
            }

            // The package is made from the project folder, so an open project is written there first.
            if (Projects.IsOpen(project))
                Projects.Save(project);

            // The requested path is put into the event args so that Exporting handlers can see it,
            // replace it or cancel. The path is checked again after the event.
            ProjectPathCancelEventArgs exporting = new ProjectPathCancelEventArgs(project) { Path = pathToFile };

            Exporting.Raise(this, exporting);
            if (!exporting.Cancel && !string.IsNullOrEmpty(exporting.Path))
            {
                using (new WaitCursor(Cursors.AppStarting))
                {
                    try
                    {
                        Action doExport = null;
                        // Carries TbpPackage's percentage callbacks to the progress display.
                        var progress = new Progress();
                        var cancellationToken = CancellationToken.None;
                        if (doExport == null)
                        {
                            doExport = () => TbpPackage.Export(project.DirectoryPath, exporting.Path, eventArgs => progress.ReportProgress(eventArgs.ProgressPercentage), cancellationToken, project.SharedProjectFolder, shared);
                        }

                        // The export runs as a separate task while OperationProgress shows its
                        // progress. task.Wait then blocks until it ends and rethrows any failure
                        // as an AggregateException.
                        var task = Async.Run(doExport, cancellationToken);
                        OperationProgress.ShowOperationProgress(string.Format(Application.Current.FindStringResource("ProjectPackaging.Exporting"), project.Name), task, progress, null);
                        task.Wait();
                    }
                    catch (AggregateException error)
                    {
                        // Cancellation counts as handled, and execution falls through to the
                        // Exported event. Any other inner exception is thrown out of Handle to the
                        // caller.
                        error.Handle(
                            e =>
                                {
                                    if (e is OperationCanceledException)
                                    {
                                        return true;
                                    }

                                    throw e;
                                });
                    }
                }

                // Raised after the package task has ended and its AggregateException, if any, was
                // handled.
                Exported.Raise(this, new ProjectEventArgs(project));
            }
        }

        #endregion
    }
}
