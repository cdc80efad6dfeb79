/*
 * Mirrors the project library as a list of ProjectViewModel items for the project list view. After
 * composition, OnImportsSatisfied wires the activation command, subscribes to library changes so
 * that Refresh rebuilds the index and the displayed items, deletes stale cache folders and starts
 * loading company reference data. projectIndex holds one view model per Project and keeps it
 * across refreshes. Command handlers set a project's shared folder, export a package there and
 * republish it. Name and timestamp are offered as sorting options.
 */
namespace Tekla.Reviewer.ViewModel.Projects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;
    using System.Windows.Input;

    using Tekla.BIM.Toolkit;
    using Tekla.Diagnostics;
    using Tekla.Network.Services;
    using Tekla.Principal;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Primitives.Logic;
    using Tekla.Reviewer.Resources;
    using Tekla.Reviewer.ViewModel.Online;
    using Tekla.Reviewer.ViewModel.Shell;
    using Tekla.WPF;
    using Tekla.WPF.Commands;
    using Tekla.WPF.Composition;
    using Tekla.WPF.Controls;

    using Application = System.Windows.Application;
    using BindingSource = Tekla.BIM.Toolkit.BindingSource;
    using ListViewItem = System.Windows.Controls.ListViewItem;
    using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

    [Export(typeof(ProjectList))]
    public sealed class ProjectList : BindingSource, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The resolved resource text serves both as the displayed sorting option and as its key in
        /// sortFunctions.
        /// </summary>
        private readonly string name = Application.Current.FindStringResource("Common.Name");

        private readonly string timestamp = Application.Current.FindStringResource("ProjectList.Timestamp");

        private readonly string[] sortingOptions;

        /// <summary>
        /// Sorts by name ascending, or by timestamp with the newest first.
        /// </summary>
        private readonly EnumerableFunctionDictionary<string, Project> sortFunctions; 

        /// <summary>
        /// Reusing entries across refreshes keeps each project's view model, and any state bound to
        /// it, stable while the library changes.
        /// </summary>
        private IDictionary<Project, ProjectViewModel> projectIndex = new Dictionary<Project, ProjectViewModel>();

        private CollectionBindingSource<ProjectViewModel> items = new CollectionBindingSource<ProjectViewModel>();

        public ProjectList()
        {
            this.sortingOptions = new[] { this.name, this.timestamp };
            this.sortFunctions = new EnumerableFunctionDictionary<string, Project>
                                     {
                                         { this.name, source => source.OrderBy(i => i.Name) },
                                         { this.timestamp, source => source.OrderByDescending(i => i.Timestamp) }
                                     };
            this.SortingOptions = new CollectionBindingSource<string> { ItemsSource = this.sortingOptions };
        }

        public CollectionBindingSource<ProjectViewModel> Items
        {
            get { return this.items; }
        }

        public CollectionBindingSource<string> SortingOptions { get; private set; }

        public ICommand ItemActivatedCommand { get; private set; }

        [Import(typeof(IProjects))]
        public IProjects Projects { get; set; }

        [Import(typeof(License))]
        public License License { get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { get; set; }

        [Import(typeof(IReferenceData))]
        internal IReferenceData ReferenceData { private get; set; }

        [Import(typeof(ProjectPackaging))]
        public ProjectPackaging ProjectPackaging { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { private get; set; }


        [CommandHandler("RepublishProject", typeof(ProjectViewModel))]
        public void RepublishProject(ProjectViewModel projectViewModel)
        {
            // Path.Combine throws when SharedProjectFolder is null, so this expects a shared
            // folder to be set already.
            ProjectPackaging.Export(
                projectViewModel.Project,
                Path.Combine(projectViewModel.Project.SharedProjectFolder, ProjectPackaging.SharedProjectPackageName),
                true);
            // Stamped in UTC after the export, so it records when the package was last written.
            projectViewModel.Project.LastModelUpdateTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Shows to user dialog to browse the project default folder.
        /// </summary>
        /// <param name="projectVM">The project.</param>
        [CommandHandler("BrowseCommonModelFolder", typeof(ProjectViewModel))]
        private void BrowseForProjectFolder(ProjectViewModel projectVM)
        {
            var project = projectVM.Project;

            try
            {
                // Stays null for a project that has no shared folder yet, and is then passed to
                // SetupProjectFolder as the previous folder.
                string oldPath = null;

                var folderBrowser = new FolderBrowserDialogEx();

                if (project.SharedProjectFolder != null)
                {
                    folderBrowser.SelectedPath = project.SharedProjectFolder;
                    oldPath = project.SharedProjectFolder;
                }
                else
                {
                    folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;
                }

                folderBrowser.Title = Application.Current.FindStringResource("ProjectListView.SetDefaultModelFolderButton.Text");
                folderBrowser.ShowEditbox = true;
                folderBrowser.RootFolder = Environment.SpecialFolder.Desktop;
                folderBrowser.StartPosition = FormStartPosition.CenterScreen;

                // The main window handle owns the dialog, so it opens over the application window.
                if (folderBrowser.ShowDialog(Process.GetCurrentProcess().MainWindowHandle) == DialogResult.OK)
                {
                    var projectFile = new FileInfo(Path.Combine(folderBrowser.SelectedPath, ProjectPackaging.SharedProjectPackageName));
                    // A folder that already holds a package is refused: an error is shown and the
                    // dialog opens again.
                    if (!projectFile.Exists)
                    {
                        // A project with an older schema must be converted before export. If
                        // conversion is declined, nothing about the project changes.
                        if (!this.ConvertIfNeeded(project))
                        {
                            return;
                        }

                        // This is set before the export and the setup, because both read the new
                        // folder from the project.
                        project.SharedProjectFolder = folderBrowser.SelectedPath;
                        ProjectPackaging.Export(
                            project,
                            Path.Combine(project.SharedProjectFolder, ProjectPackaging.SharedProjectPackageName),
                            true);
                        // Saves the project, creates the shared Note, Snapshot and Redline
                        // folders, and moves shared libraries from oldPath when it differs.
                        Projects.SetupProjectFolder(project, oldPath);

                        projectVM.Project.LastModelUpdateTimeUtc = DateTime.UtcNow;
                        projectVM.RaiseCanBeRepublishedChanged();
                    }
                    else
                    {
                        MessageBox.ShowError(
                            Application.Current.FindStringResource("ProjectListView.SetProjectFolderFailed.Text"),
                            Application.Current.FindStringResource("ProjectListView.SetProjectFolderFailed.Title"));
                        // Recursion repeats the choice until the user picks a folder without a
                        // package or cancels.
                        this.BrowseForProjectFolder(projectVM);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is only written to debug output. Steps already done, such as the
                // changed SharedProjectFolder or the export, are not undone.
                DebugOutput.WriteLine(this, "Browsing the default folder that has been set up failed, maybe access is denied, maybe the folder was removed. {0}", exception.Message);
            }
        }

        private bool ConvertIfNeeded(Project project)
        {
            // For example, a project at the current schema version returns true without raising
            // the event.
            if (project.SchemaVersion < Primitive.CurrentSchemaVersion)
            {
                var eventArgs = new ConvertProjectEventArgs(project);
                // Handlers report success through eventArgs.Converted. If no handler sets it, the
                // project counts as not converted.
                this.ProjectManagement.RaiseConversionNeeded(this.ProjectManagement, eventArgs);
                if (!eventArgs.Converted)
                {
                    return false;
                }
            }

            return true;
        }

        public void OnImportsSatisfied()
        {
            // The command is enabled only while the license is valid. An item whose DataContext is
            // not a ProjectViewModel passes null to Open.
            this.ItemActivatedCommand = new RelayCommand<ListViewItem>(
                item => this.ProjectManagement.Open(item.DataContext as ProjectViewModel), 
                item => License.IsValid);
            
            // Each change to the library rebuilds the index and the displayed items.
            this.Projects.AddCollectionChangedHandler(
                (s, e) => this.Refresh());

            // Runs once, when composition completes.
            this.CleanUpCache();

            // Only starts the request; its result is not awaited here.
            this.ReferenceData.GetCompaniesAsync();
        }

        public ProjectViewModel FindProjectViewModel(ProjectEventArgs args)
        {
            // The Dictionary indexer throws KeyNotFoundException for a project not yet indexed by
            // Refresh.
            return this.projectIndex == null || args.Project == null ? null : this.projectIndex[args.Project];
        }

        internal ProjectViewModel this[Project index]
        {
            get { return this.projectIndex == null || index == null ? null : this.projectIndex[index]; }
        }

        internal bool IsCurrentUserProjectOwner(Project project)
        {
            // Compares the stored owner with the current identity's identifier, and returns false
            // for a null project.
            return project != null && project.Owner.Equals(Principal.Identity.Identifier);
        }

        /// <summary>
        /// Refreshes the model. Should be called once the project list has changed.
        /// </summary>
        private void Refresh()
        {
            // Adds view models only for projects that are not yet indexed.
            this.Projects.ForEach(
                p => { if (!this.projectIndex.ContainsKey(p)) this.projectIndex.Add(p, new ProjectViewModel(p, this, this.ProjectManagement)); });
            
            // Remove items that no longer exist
            var projectsToDelete = new List<Project>();
            // Removal is collected first, because removing from the dictionary while enumerating
            // it would invalidate the enumerator.
            this.projectIndex.ForEach(pi => { if (!this.Projects.Contains(pi.Key)) projectsToDelete.Add(pi.Key); });
            projectsToDelete.ForEach(p => this.projectIndex.Remove(p));

            // The displayed order is always newest timestamp first, whatever sorting option is
            // offered.
            this.items.ItemsSource = this.projectIndex.Values.OrderByDescending(t => t.Timestamp);
            this.items.Refresh();
        }

        private void CleanUpCache()
        {
            foreach (var project in this.Projects)
            {
                var lastModifiedDate = File.GetLastWriteTime(project.GetPathToFile());
                // Both times are local. A project file last written three months ago has its cache
                // deleted, while one written a month ago keeps it. A missing project file reports
                // a very early time, so its cache counts as stale.
                if (lastModifiedDate < DateTime.Now.AddMonths(-2))
                {
                    var projectCacheFolder = Path.Combine(project.DirectoryPath, Project.CacheFolder);
                    if (Directory.Exists(projectCacheFolder))
                    {
                        try
                        {
                            Directory.Delete(projectCacheFolder, true);
                        }
                        catch (Exception exception)
                        {
                            // A failed delete is logged, and the loop goes on with the remaining
                            // projects.
                            Logger.LogException(exception);
                        }
                    }
                }
            }
        }
    }
}
