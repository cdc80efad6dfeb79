/*
 * Keeps one row object per model group and per model file of the active project, in two
 * dictionaries that Refresh adds to and prunes whenever the project's files, groups or links
 * change. The bound row list is generated lazily by GetRows, so each refresh re-reads the group
 * order and each group's expansion. Load, fail and remove events from the model parts are copied
 * onto the matching file row by Update. Visibility changes made on rows are pushed back into the
 * 3D view unless IsSynchronizing is set. Grid sets are rebuilt from the workspace grids on its
 * Changed event.
 */
namespace Tekla.Reviewer.ViewModel.Models
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using Tekla.BIM.Toolkit;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Diagnostics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Resources;
    using Tekla.Reviewer.ViewModel.Grids;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.WPF;
    using Tekla.WPF.Composition;

    using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

    /// <summary>
    /// The models of the active project as the model list shows them: each group row followed by
    /// the rows of its models while it is expanded. Adding copies the file into the project's
    /// files folder; loading and unloading go through the model parts, and the rows follow the
    /// loads, the visibility and the selection in the 3D view. Beside them, the grid sets of the
    /// loaded models.
    /// </summary>
    [Export(typeof(ModelList))]
    public sealed class ModelList : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Filled and pruned only by Refresh; until a file has been seen by Refresh, GetItem
        /// returns null for it and events about its model are ignored.
        /// </summary>
        private readonly Dictionary<ModelFile, ModelListItem> items = new Dictionary<ModelFile, ModelListItem>();
        private readonly Dictionary<ModelGroup, ModelListItemGroup> groups = new Dictionary<ModelGroup, ModelListItemGroup>();
        /// <summary>
        /// Its source is the lazy GetRows iterator, so calling Refresh on it enumerates the groups
        /// and items again rather than reading a stored list.
        /// </summary>
        private readonly CollectionBindingSource<object> rows = new CollectionBindingSource<object>();
        /// <summary>
        /// Cleared and refilled wholesale when grids are added or removed, so GridsetVM instances
        /// do not survive such a change.
        /// </summary>
        private readonly ObservableCollection<GridsetVM> gridsets = new ObservableCollection<GridsetVM>();

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(ModelRelocation))]
        public ModelRelocation ModelRelocation { private get; set; }

        [Import(typeof(QuantityUnitSettings))]
        public QuantityUnitSettings Settings { private get; set; }

        public event EventHandler<ModelFileEventArgs> Added;
        public event EventHandler AllLoaded;
        public event EventHandler Unloaded;
        public event EventHandler NoModelFilesInLibrary;
        /// <summary>
        /// Raised before anything is written; a handler can set Cancel to stop the add, and the
        /// target path is read from the args only after the event.
        /// </summary>
        public event EventHandler<CopyFileEventArgs> AddingToFiles;
        /// <summary>
        /// Handlers supply the chosen Paths, or set Cancel; DefaultPath is preset to the project's
        /// model folder.
        /// </summary>
        public event EventHandler<SelectPathEventArgs> SelectingFileToAdd;
        public event EventHandler<EventArgs<ModelGroup>> GroupAdded;

        public CollectionBindingSource<object> Items
        {
            get { return rows; }
        }

        /// <summary>
        /// One set per grid name and tags of each model in the 3D view, its grids from the highest.
        /// </summary>
        public ObservableCollection<GridsetVM> Gridsets
        {
            get { return gridsets; }
        }

        internal IEnumerable<ModelListItem> AllItems
        {
            get { return items.Values; }
        }

        internal IEnumerable<ModelListItemGroup> Groups
        {
            get { return groups.Values; }
        }

        /// <summary>
        /// Set while the rows are brought in step with the 3D view, so that the new states are not
        /// sent back to it.
        /// </summary>
        internal bool IsSynchronizing { get; set; }

        /// <summary>
        /// Every subscription needs the imported services, so the wiring happens here, after MEF
        /// has set them, and not in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            rows.ItemsSource = GetRows();
            ProjectData.ModelFiles.Changed += (s, e) => Refresh();
            ProjectData.ModelGroups.Changed += (s, e) => Refresh();
            ProjectData.Links.Changed += (s, e) => Refresh();
            // Opening another project resets the libraries, the links last, and raises no Changed.
            ProjectData.Links.OnReset(Refresh);
            // Loading marks the row as loading, and Loaded clears that mark. Failed clears it as
            // well and sets HasError; the later Update call for the same model resets HasError to
            // false.
            ModelParts.Loading += (s, e) => Update(e.Value, true);
            ModelParts.Loaded += (s, e) => Update(e.Value, false);
            ModelParts.Failed += (s, e) => Update(e.Value, false, true);
            // The row is updated before Unloaded is raised, so listeners already see it as not
            // loaded; this is raised once per removed model.
            ModelParts.Removed += (s, e) => { Update(e.Value, false); Unloaded.Raise(this); };
            ModelParts.Ready += (s, e) => AllLoaded.Raise(this);
            ModelRelocation.Relocated += (s, e) => { var item = GetItem(e.ModelFile); if (item != null) item.ModelRelocated(); };
            // Two handlers on the same event: one refreshes every file row, the other every grid
            // set, each over a snapshot of the collection.
            Settings.PropertyChanged += (s, e) => items.Values.ToList().ForEach(i => i.SettingsChanged());
            Settings.PropertyChanged += (s, e) => gridsets.ToList().ForEach(g => g.Update(Settings));
            Workspace.Changed += OnWorkspaceChanged;
        }

        public ModelListItemGroup GetGroup(ModelGroup modelGroup)
        {
            ModelListItemGroup group;
            // A null group returns null instead of reaching the dictionary, which would throw on a
            // null key.
            return modelGroup != null && groups.TryGetValue(modelGroup, out group) ? group : null;
        }

        public IEnumerable<ModelListItem> GetItems(ModelGroup modelGroup)
        {
            // Files linked to the group whose rows Refresh has not yet built are skipped, not
            // returned as null.
            return ProjectData.GetChildModelFiles(modelGroup).Select(GetItem).Where(i => i != null).ToList();
        }

        /// <summary>
        /// Asks for model files to add, then adds each of them.
        /// </summary>
        [CommandHandler("AddModels")]
        public void Add()
        {
            // Without an active project there is no files folder to copy into, so the command does
            // nothing.
            if (ProjectData.ActiveProject == null)
                return;

            var args = new SelectPathEventArgs { DefaultPath = ProjectData.ActiveProject.ProjectModelFolder };
            SelectingFileToAdd.Raise(this, args);
            if (args.Cancel)
                return;

            // Each path is added on its own: Add catches its own failures, so one bad file shows a
            // message and the loop goes on with the next.
            foreach (var path in args.Paths.ToList())
            {
                Add(path, null);
            }
        }

        public void ModelDroppedFromExternalSource(string path, Stream stream)
        {
            Add(path, stream);
        }

        /// <summary>
        /// Copies the file, or the stream when one is given, into the project's files folder and
        /// adds it to the project in the first group. A file already in the folder under that name
        /// is replaced and its model loaded again.
        /// </summary>
        public ModelFile Add(string path, Stream stream)
        {
            var project = ProjectData.ActiveProject;
            // The target keeps only the source's file name: a source path ending in "a.ifc" always
            // lands as "a.ifc" in the files folder, whatever folder it came from.
            var adding = new CopyFileEventArgs(path, Path.Combine(project.FilesDirectoryPath, Path.GetFileName(path)));
            AddingToFiles.Raise(this, adding);
            if (adding.Cancel)
                return null;

            try
            {
                Directory.CreateDirectory(project.FilesDirectoryPath);
                // The lookup compares paths ignoring case; when a match is found, its model is
                // taken out of the model parts before the file is overwritten.
                var existing = ProjectData.ModelFiles.FirstOrDefault(i => string.Equals(i.Location, adding.PathToTargetFile, StringComparison.InvariantCultureIgnoreCase));
                if (existing != null)
                    ModelParts.Remove(existing);

                if (stream != null)
                {
                    // File.Create truncates a file already at the target, so the stream's bytes
                    // fully replace it.
                    using (var target = File.Create(adding.PathToTargetFile))
                        stream.CopyTo(target);
                }
                else if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(adding.PathToTargetFile), StringComparison.InvariantCultureIgnoreCase))
                {
                    File.Copy(path, adding.PathToTargetFile, true);
                }

                // An existing ModelFile is reused, keeping its identifier and group links. Only a
                // new one is linked, last, into the first group; int.MaxValue is clamped to the
                // end of the list in MoveToGroup.
                var modelFile = existing;
                if (modelFile == null)
                {
                    modelFile = new ModelFile(adding.PathToTargetFile) { Owner = project.Owner, Name = Path.GetFileName(path) };
                    ProjectData.ModelFiles.Add(modelFile);
                    MoveToGroup(modelFile, GetDefaultGroup(), int.MaxValue);
                }

                modelFile.OriginalLocation = path;
                // The timestamp is taken from the copy in the files folder, not from the source.
                modelFile.Timestamp = File.GetLastWriteTimeUtc(adding.PathToTargetFile);
                Added.Raise(this, new ModelFileEventArgs(modelFile));
                return modelFile;
            }
            catch (Exception exception)
            {
                // Any failure, whether in the file system or in the project data, is logged and
                // shown, and the method returns null just as on cancel.
                Logger.LogException(exception);
                ShowAddFailed(path, exception);
                return null;
            }
        }

        public void Load(ModelFile modelFile)
        {
            ModelParts.Add(modelFile);
        }

        public void LoadAll()
        {
            // An empty library raises NoModelFilesInLibrary instead of loading nothing silently.
            if (ProjectData.ModelFiles.Count == 0)
            {
                NoModelFilesInLibrary.Raise(this);
                return;
            }

            foreach (var modelFile in ProjectData.ModelFiles.ToList())
            {
                Load(modelFile);
            }
        }

        public void UnloadAll()
        {
            // All models leave the view at once, and Unloaded is raised here as well as from each
            // Removed event.
            ModelParts.Clear();
            Unloaded.Raise(this);
        }

        [CommandHandler("RemoveModel", typeof(ModelListItem))]
        public void Remove(ModelListItem item)
        {
            Remove(item.ModelFile);
        }

        /// <summary>
        /// Takes the model out of the 3D view and the project; its copy in the project's files
        /// folder is deleted.
        /// </summary>
        public void Remove(ModelFile modelFile)
        {
            // The model leaves the view first, then the links naming it, then the library entry.
            ModelParts.Remove(modelFile);
            ProjectData.RemoveLinks(modelFile);
            ProjectData.ModelFiles.Remove(modelFile);
            // Only a file whose full path lies under the project's files folder (compared ignoring
            // case) is deleted; a model pointing elsewhere keeps its file on disk.
            if (modelFile.Location != null && File.Exists(modelFile.Location)
                && Path.GetFullPath(modelFile.Location).StartsWith(Path.GetFullPath(ProjectData.ActiveProject.FilesDirectoryPath), StringComparison.InvariantCultureIgnoreCase))
            {
                File.Delete(modelFile.Location);
            }
        }

        [CommandHandler("RemoveModelGroup", typeof(ModelListItemGroup))]
        public void Remove(ModelListItemGroup group)
        {
            // The snapshot is needed because each Remove edits the links that GetChildModelFiles
            // reads.
            foreach (var modelFile in ProjectData.GetChildModelFiles(group.ModelGroup).ToList())
            {
                Remove(modelFile);
            }

            ProjectData.RemoveLinks(group.ModelGroup);
            ProjectData.ModelGroups.Remove(group.ModelGroup);
        }

        [CommandHandler("AddModelGroup")]
        public void AddGroup()
        {
            // The name is built from the localized default group name and the " {0}" pattern, and
            // the new group goes last among the root groups.
            var modelGroup = new ModelGroup { Name = ProjectData.ModelGroups.CreateName(DefaultGroupName(), " {0}") };
            AddGroup(modelGroup);
            GroupAdded.Raise(this, new EventArgs<ModelGroup>(modelGroup));
        }

        /// <summary>
        /// Moves the model file into the group at the given place among the group's models; a
        /// place past the end puts it last.
        /// </summary>
        public void MoveToGroup(ModelFile modelFile, ModelGroup modelGroup, int index)
        {
            var oldGroup = ProjectData.GetParentModelGroup(modelFile);
            // On a move between groups, the file's identifier is first taken out of the old
            // group's list, so it is never linked to two groups.
            if (oldGroup != null && oldGroup != modelGroup)
                ProjectData.UpdateLinks(LinkTypeNames.ModelFiles, oldGroup.Identifier, list => list.Remove(modelFile.Identifier));

            ProjectData.UpdateLinks(LinkTypeNames.ModelFiles, modelGroup.Identifier, list =>
            {
                // When the identifier is already in the list, index counts places in the list
                // before its removal. Example: moving A within [A, B, C] to index 2 removes A at
                // 0, lowers index to 1, and gives [B, A, C].
                int old = list.IndexOf(modelFile.Identifier);
                if (old >= 0)
                {
                    list.RemoveAt(old);
                    if (old < index)
                        index--;
                }

                // The index is clamped to 0..Count, so int.MaxValue appends and a negative value
                // inserts first.
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), modelFile.Identifier);
            });
        }

        [CommandHandler("ToggleGridsetIsVisible", typeof(GridsetVM))]
        public void ToggleVisible(GridsetVM gridset)
        {
            // Every grid of the set is hidden or shown together, to the opposite of the set's
            // current IsVisible.
            SetVisible(Workspace.Grids, gridset.Grids.Select(g => g.Grid), !gridset.IsVisible);
        }

        public void CancelRemoving()
        {
            // Clears the pending-remove flag on every file row and group row.
            foreach (var item in items.Values.Where(i => i.IsRemoving))
                item.IsRemoving = false;
            foreach (var group in groups.Values.Where(i => i.IsRemoving))
                group.IsRemoving = false;
        }

        private ModelListItem GetItem(ModelFile modelFile)
        {
            ModelListItem item;
            return modelFile != null && items.TryGetValue(modelFile, out item) ? item : null;
        }

        private ModelGroup GetDefaultGroup()
        {
            // A project without groups gets one with the default name, so a new file always has a
            // group.
            var modelGroup = GetGroups().FirstOrDefault();
            if (modelGroup == null)
            {
                modelGroup = new ModelGroup { Name = DefaultGroupName() };
                AddGroup(modelGroup);
            }

            return modelGroup;
        }

        private void AddGroup(ModelGroup modelGroup)
        {
            ProjectData.ModelGroups.Add(modelGroup);
            // The new group is appended to the root list, and any earlier entry for it is dropped,
            // so it appears exactly once and last.
            ProjectData.SetRootModelGroups(GetGroups().Where(g => g != modelGroup).Concat(new[] { modelGroup }).ToList());
        }

        /// <summary>
        /// The root groups in their order, then any group no root link names.
        /// </summary>
        private IEnumerable<ModelGroup> GetGroups()
        {
            var roots = ProjectData.GetRootModelGroups().ToList();
            // Groups no root link names follow the roots in library order; Except also drops
            // duplicates.
            return roots.Concat(ProjectData.ModelGroups.Except(roots)).ToList();
        }

        /// <summary>
        /// Lazy: groups whose rows are not built yet are skipped, and a collapsed group yields only
        /// its own row, without its models.
        /// </summary>
        private IEnumerable<object> GetRows()
        {
            foreach (var modelGroup in GetGroups())
            {
                var group = GetGroup(modelGroup);
                if (group == null)
                    continue;

                yield return group;
                if (!group.IsExpanded)
                    continue;

                foreach (var item in GetItems(modelGroup))
                    yield return item;
            }
        }

        /// <summary>
        /// Builds the rows of new groups and model files and drops those of removed ones, then
        /// refreshes the list.
        /// </summary>
        private void Refresh()
        {
            // With no project open, all rows are dropped and the list shows nothing.
            if (ProjectData.ActiveProject == null)
            {
                items.Clear();
                groups.Clear();
                rows.Refresh();
                return;
            }

            var modelGroups = GetGroups().ToList();
            // The keys are copied first because removing from a dictionary while enumerating its
            // keys throws.
            foreach (var modelGroup in groups.Keys.Except(modelGroups).ToList())
                groups.Remove(modelGroup);
            foreach (var modelGroup in modelGroups.Where(g => !groups.ContainsKey(g)))
            {
                // New group rows start out visible; file rows learn their visibility from Update
                // once loaded.
                var group = new ModelListItemGroup(this, modelGroup) { IsVisible = true };
                group.PropertyChanged += OnGroupPropertyChanged;
                groups.Add(modelGroup, group);
            }

            var modelFiles = ProjectData.ModelFiles.ToList();
            foreach (var modelFile in items.Keys.Except(modelFiles).ToList())
                items.Remove(modelFile);
            foreach (var modelFile in modelFiles.Where(f => !items.ContainsKey(f)))
            {
                // A new row takes the model the parts already hold for the file, so a file loaded
                // before its row existed still shows its model.
                var item = new ModelListItem(Workspace, modelFile, ModelParts, ModelRelocation, Settings) { Model = ModelParts.GetModel(modelFile) };
                item.PropertyChanged += OnItemPropertyChanged;
                items.Add(modelFile, item);
            }

            // Group is set again on each refresh, so a file moved between groups follows the
            // links.
            foreach (var modelGroup in modelGroups)
                foreach (var modelFile in ProjectData.GetChildModelFiles(modelGroup))
                    GetItem(modelFile).Group = GetGroup(modelGroup);

            rows.Refresh();
        }

        /// <summary>
        /// Copies the model's state onto its row. For example, a Loaded event on a loaded model
        /// gives IsLoading false, IsEnabled true, the real object count, and IsVisible true if it
        /// was still null. A removed model gives count 0 and grids disabled.
        /// </summary>
        private void Update(Model model, bool loading, bool failed = false)
        {
            var item = GetItem(model.ModelFile);
            if (item == null)
                return;

            item.Model = model;
            item.IsLoading = loading;
            item.ProgressPercentage = model.ProgressPercentage;
            item.Status = model.Status;
            item.IsEnabled = model.IsLoaded();
            item.HasError = failed;
            item.ReferenceObjectCount = model.IsLoaded() ? model.ReferenceObjects.Count : 0;
            if (!model.IsLoaded())
                item.IsGridsEnabled = false;
            if (model.IsLoaded() && item.IsVisible == null)
                item.IsVisible = true;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (ModelListItem)sender;
            // Changes made while synchronizing came from the view and are not sent back; a row
            // whose model is not loaded has nothing in the view to change.
            if (IsSynchronizing || !item.Model.IsLoaded())
                return;

            // A null IsVisible sends nothing; only true or false hides or shows the model's
            // objects.
            if (e.PropertyName == "IsVisible" && item.IsVisible.HasValue)
                SetVisible(item.Model.ReferenceObjects, item.IsVisible.Value);
            else if (e.PropertyName == "IsGridsVisible" || e.PropertyName == "IsGridsEnabled")
                SetVisible(Workspace.Grids, Workspace.Grids.Where(g => g.ReferenceFile == item.Model.ReferenceFile), item.IsGridsVisible);
        }

        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var group = (ModelListItemGroup)sender;
            // Only loaded models of the group are changed; the others have no objects in the view.
            if (!IsSynchronizing && e.PropertyName == "IsVisible" && group.IsVisible.HasValue)
                SetVisible(GetItems(group.ModelGroup).Where(i => i.Model.IsLoaded()).SelectMany(i => i.Model.ReferenceObjects), group.IsVisible.Value);
        }

        /// <summary>
        /// Builds the grid sets again when grids come, go or change, and reads their visibility
        /// again when grids are hidden or shown.
        /// </summary>
        private void OnWorkspaceChanged(object sender, ChangedEventArgs e)
        {
            if (e is VisualObjectsChangedEventArgs<IGrid>)
            {
                gridsets.Clear();
                // One set per reference file, product name and tags; the set gets the name and
                // tags but not the file.
                foreach (var set in Workspace.Grids.GroupBy(g => Tuple.Create(g.ReferenceFile, g.ProductName, g.Tags)))
                    gridsets.Add(new GridsetVM(set.Key.Item2, set.Key.Item3, set, Settings));
            }
            else if (e is VisualStateChangedEventArgs<IGrid>)
            {
                // A visibility change alone keeps the sets and only lets each read its state
                // again.
                gridsets.ToList().ForEach(g => g.Update(Settings));
            }
        }

        private void SetVisible(IEnumerable<ReferenceObject> objects, bool visible)
        {
            SetVisible(Workspace.Objects, objects, visible);
        }

        /// <summary>
        /// The objects are listed once, so a lazy query is evaluated a single time before being
        /// hidden or shown.
        /// </summary>
        private static void SetVisible<T>(IVisualState<T> state, IEnumerable<T> objects, bool visible)
        {
            var list = objects.ToList();
            if (visible)
                state.Unhide(list);
            else
                state.Hide(list);
        }

        private static string DefaultGroupName()
        {
            return Application.Current.FindStringResource("Common.Models");
        }

        private static void ShowAddFailed(string path, Exception exception)
        {
            // The localized message is formatted with the path as its first argument and the
            // exception message as its second.
            MessageBox.ShowError(string.Format(Application.Current.FindStringResource("Common.ImportFileFailed"), path, exception.Message));
        }
    }
}
