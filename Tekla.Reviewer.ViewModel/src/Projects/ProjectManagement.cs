namespace Tekla.Reviewer.ViewModel.Projects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Tekla.Diagnostics;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Primitives.Logic;
    using Tekla.Reviewer.Resources;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Opens, activates, closes, creates and removes the projects of the project library, and tells
    /// the rest of the application about it. One project is active at a time: opening another
    /// closes the active one first.
    /// </summary>
    [Export(typeof(ProjectManagement))]
    public sealed class ProjectManagement : IPartImportsSatisfiedNotification
    {
        [Import(typeof(IProjects))]
        public IProjects Projects { private get; set; }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { get; set; }

        [Import(typeof(ProjectList))]
        public ProjectList ProjectList { private get; set; }

        [Import(typeof(ProjectPackaging))]
        public ProjectPackaging ProjectPackaging { private get; set; }

        [Import(typeof(IImporting))]
        public IImporting Importer { private get; set; }

        public event EventHandler<ProjectEventArgs> Added;
        public event EventHandler<ProjectCancelEventArgs> Removing;
        public event EventHandler<ProjectEventArgs> Removed;
        public event EventHandler<ProjectEventArgs> Opened;
        public event EventHandler<ProjectEventArgs> Closing;
        public event EventHandler<ProjectEventArgs> Activating;
        public event EventHandler<ProjectEventArgs> Activated;
        public event EventHandler<ProjectEventArgs> Deactivating;
        public event EventHandler<ProjectEventArgs> Deactivated;
        public event EventHandler<ProjectErrorEventArgs> ProjectLoadFailed;
        public event EventHandler<ProjectErrorEventArgs> ProjectImportFailed;

        /// <summary>
        /// A project saved with an older data schema is about to be opened or published; handlers
        /// convert it.
        /// </summary>
        public event EventHandler<ProjectCancelEventArgs> OldProjectVersion;

        /// <summary>
        /// The project package to import is chosen; raised for ProjectPackaging.
        /// </summary>
        public event EventHandler<SelectPathEventArgs> SelectingFileToImport;

        /// <summary>
        /// The file to export a project to is chosen; raised for ProjectPackaging.
        /// </summary>
        public event EventHandler<ProjectPathCancelEventArgs> SelectingFileToExport;

        public ProjectViewModel ActiveProject
        {
            get { return Projects.ActiveProject == null ? null : ProjectList[Projects.ActiveProject]; }
        }

        public IEnumerable<ProjectViewModel> OpenProjects
        {
            get { return Projects.OpenProjects.Select(p => ProjectList[p]); }
        }

        public void OnImportsSatisfied()
        {
            ProjectPackaging.SelectingFileToImport += (s, e) => SelectingFileToImport.Raise(s, e);
            ProjectPackaging.SelectingFileToExport += (s, e) => SelectingFileToExport.Raise(s, e);
            ProjectPackaging.Imported += (s, e) => Added.Raise(this, e);
        }

        /// <summary>
        /// Reads the project library at startup; a project folder that cannot be read is reported
        /// through ProjectLoadFailed and left out of the list. Sample projects scheduled for
        /// install are imported, a package that fails through ProjectImportFailed.
        /// </summary>
        [StartupMethod]
        public void LoadProjectLibrary()
        {
            Projects.Load(null, (s, path, exception) =>
            {
                Logger.LogException(exception);
                ProjectLoadFailed.Raise(this, new ProjectErrorEventArgs(new Project { Name = Path.GetFileName(path) }, exception));
            }, CancellationToken.None);

            foreach (var package in SamplesInstaller.TakeScheduledPackages())
            {
                try
                {
                    Added.Raise(this, new ProjectEventArgs(Importer.Import(package, null, null, CancellationToken.None, new ImportException[0])));
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                    ProjectImportFailed.Raise(this, new ProjectErrorEventArgs(new Project { Name = Path.GetFileNameWithoutExtension(package) }, exception.InnerException ?? exception));
                }
            }
        }

        [Import(typeof(Online.License))]
        public Online.License License { private get; set; }

        [CommandHandler("CreateProject")]
        public void Create()
        {
            // As from the project list, a project is opened only while the licence is valid.
            if (License.IsValid)
                Create(Application.Current.FindStringResource("ProjectManagement.NewProjectName"));
        }

        /// <summary>
        /// Creates a project with a name not yet taken in the library and opens it.
        /// </summary>
        public Project Create(string name)
        {
            var project = new Project { Name = Projects.CreateName(name, " {0}") };
            Projects.Create(project);
            Added.Raise(this, new ProjectEventArgs(project));
            Open(project);
            return project;
        }

        [CommandHandler("OpenProject", typeof(ProjectViewModel))]
        public void Open(ProjectViewModel projectViewModel)
        {
            if (projectViewModel != null)
            {
                Open(projectViewModel.Project);
            }
        }

        /// <summary>
        /// Opens the project and makes it the active one. An older project is converted first, and
        /// stays closed when it is not converted.
        /// </summary>
        public void Open(Project project)
        {
            if (project == null || project == Projects.ActiveProject)
            {
                return;
            }

            if (project.SchemaVersion < Primitive.CurrentSchemaVersion)
            {
                var conversion = new ConvertProjectEventArgs(project);
                RaiseConversionNeeded(this, conversion);
                if (!conversion.Converted)
                {
                    return;
                }
            }

            if (Projects.ActiveProject != null)
            {
                Close(Projects.ActiveProject);
            }

            try
            {
                Projects.Open(project, null, CancellationToken.None);
                Projects.ActiveProject = project;
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                ProjectLoadFailed.Raise(this, new ProjectErrorEventArgs(project, exception));
                return;
            }

            var eventArgs = new ProjectEventArgs(project);
            Opened.Raise(this, eventArgs);
            Activating.Raise(this, eventArgs);
            Activated.Raise(this, eventArgs);
        }

        /// <summary>
        /// Saves and closes the project; the active project is deactivated around it.
        /// </summary>
        public void Close(Project project)
        {
            if (project == null || !Projects.IsOpen(project))
            {
                return;
            }

            var eventArgs = new ProjectEventArgs(project);
            bool active = project == Projects.ActiveProject;
            Closing.Raise(this, eventArgs);
            if (active)
            {
                Deactivating.Raise(this, eventArgs);
            }

            Projects.SaveAndClose(project, null, CancellationToken.None);
            if (active)
            {
                Deactivated.Raise(this, eventArgs);
            }
        }

        /// <summary>
        /// Saves and closes the active project, from the Close button and when the program shuts down.
        /// </summary>
        [CommandHandler("CloseProject")]
        [ShutdownMethod]
        public void SaveAndClose()
        {
            Close(Projects.ActiveProject);
        }

        [CommandHandler("RemoveProject", typeof(ProjectViewModel))]
        public void Remove(ProjectViewModel projectViewModel)
        {
            Remove(projectViewModel.Project);
        }

        /// <summary>
        /// Deletes the project and its folder unless a handler of Removing cancels.
        /// </summary>
        public void Remove(Project project)
        {
            var removing = new ProjectCancelEventArgs(project);
            Removing.Raise(this, removing);
            if (removing.Cancel)
            {
                return;
            }

            Close(project);
            Projects.Delete(project, null, CancellationToken.None);
            Removed.Raise(this, new ProjectEventArgs(project));
        }

        /// <summary>
        /// Asks the handlers of OldProjectVersion to convert the project; it counts as converted
        /// when none cancelled and its data schema is now the current one.
        /// </summary>
        public void RaiseConversionNeeded(object sender, ConvertProjectEventArgs eventArgs)
        {
            var oldVersion = new ProjectCancelEventArgs(eventArgs.Project);
            OldProjectVersion.Raise(sender, oldVersion);
            eventArgs.Converted = !oldVersion.Cancel && eventArgs.Project.SchemaVersion >= Primitive.CurrentSchemaVersion;
        }
    }
}
