/*
 * Builds the object list's rows from the loaded parts. GetRows groups the parts by the descriptor
 * named in GroupBy and sorts the groups by the text of their keys. It reuses EntityGroup objects
 * across rebuilds, so each group keeps its expanded flag. Loading, removing or emptying model
 * parts triggers a rebuild, which is deferred through the dirty flag while the list is hidden and
 * replayed when IsViewVisible turns true. Workspace changes only refresh the state flags of parts
 * and groups. ScrollIntoListView forces a rebuild after expanding the part's group, then raises a
 * scroll event.
 */
namespace Tekla.Reviewer.ViewModel.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Tekla.BIM.Toolkit;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// The object list: the parts of the loaded models, grouped by the chosen property, each group
    /// row followed by its parts while it is expanded. The parts' visible, selected and highlighted
    /// flags follow the 3D view. While the list is not shown it is rebuilt only when forced.
    /// </summary>
    [Export(typeof(EntityList))]
    public sealed class EntityList : BindingSource, IItemsListViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Under this grouping the key is the part's IsSelected flag, so the parts split into a
        /// true group and a false group.
        /// </summary>
        public const string SelectedState = "Selected State";

        private readonly CollectionBindingSource<object> items = new CollectionBindingSource<object>();
        /// <summary>
        /// Group rows by key, kept between rebuilds so that a group's expanded state survives.
        /// GetRows drops keys that no longer occur.
        /// </summary>
        private readonly Dictionary<object, EntityGroup> groups = new Dictionary<object, EntityGroup>();
        /// <summary>
        /// Each KeySelector maps a part to its group key, and GroupBy picks a descriptor by its
        /// DisplayName.
        /// </summary>
        private readonly List<GroupDescriptor> groupingOptions = new List<GroupDescriptor>
        {
            new GroupDescriptor { DisplayName = "Type", KeySelector = p => p.Type },
            new GroupDescriptor { DisplayName = "Model", KeySelector = p => p.Model.ModelFile.Name },
            new GroupDescriptor { DisplayName = SelectedState, KeySelector = p => p.IsSelected }
        };
        /// <summary>
        /// When this matches no DisplayName, GetRows falls back to the flat, ungrouped list of
        /// parts.
        /// </summary>
        private string groupBy = "Type";
        private bool isViewVisible;
        /// <summary>
        /// Set when a rebuild was skipped because the list was hidden, and cleared by the next real
        /// rebuild.
        /// </summary>
        private bool dirty;

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        public event EventHandler<EventArgs<object>> ScrollIntoView;
        public event EventHandler<EventArgs<object>> ScrollGroupIntoView;

        public CollectionBindingSource<object> Items
        {
            get { return items; }
        }

        public IEnumerable<GroupDescriptor> GroupingOptions
        {
            get { return groupingOptions; }
        }

        public string GroupBy
        {
            get { return groupBy; }
            set
            {
                if (groupBy != value)
                {
                    groupBy = value;
                    RaisePropertyChanged("GroupBy");
                    // The old groups were keyed by the previous selector, so RefreshGroupings
                    // discards them before rebuilding.
                    RefreshGroupings();
                }
            }
        }

        public bool IsViewVisible
        {
            get { return isViewVisible; }
            set
            {
                if (isViewVisible != value)
                {
                    isViewVisible = value;
                    RaisePropertyChanged("IsViewVisible");
                    // Only a pending rebuild is replayed. Showing a list that is already up to
                    // date does no work.
                    if (value && dirty)
                        Refresh(true);
                }
            }
        }

        public void OnImportsSatisfied()
        {
            ModelParts.Loaded += (s, e) => Refresh(false);
            ModelParts.Removed += (s, e) => Refresh(false);
            ModelParts.Empty += (s, e) => Refresh(false);
            // Workspace changes update flags but do not rebuild the rows. A change that alters a
            // group key, as a selection change does under SelectedState, needs RefreshGroupings to
            // regroup.
            Workspace.Changed += (s, e) => UpdateStates();
        }

        public void Refresh()
        {
            Refresh(false);
        }

        /// <summary>
        /// Rebuilds the rows now when the list is shown or the call forces it; otherwise when the
        /// list is shown next.
        /// </summary>
        public void Refresh(bool forceSynchronous)
        {
            if (!forceSynchronous && !IsViewVisible)
            {
                dirty = true;
                return;
            }

            dirty = false;
            // ToList materialises the rows once, so the binding gets a fixed list instead of
            // rerunning the grouping query on each enumeration.
            items.ItemsSource = GetRows().ToList();
            items.Refresh();
        }

        /// <summary>
        /// Groups the parts again, for example after the selection changed while grouped by it.
        /// </summary>
        public void RefreshGroupings()
        {
            groups.Clear();
            Refresh(false);
        }

        public void ToggleGroupExpandedState(EntityGroup group)
        {
            group.IsExpanded = !group.IsExpanded;
        }

        /// <summary>
        /// Shows the part of the object in the list, opening its group.
        /// </summary>
        public void ScrollIntoListView(ReferenceObject referenceObject)
        {
            var part = ModelParts.GetPart(referenceObject);
            if (part == null)
                return;

            var group = groups.Values.FirstOrDefault(g => g.Parts.Contains(part));
            if (group != null)
                group.IsExpanded = true;
            // The rebuild is forced so that the expanded group's parts are already rows, even
            // while the list is hidden, before the view is asked to scroll to the part.
            Refresh(true);
            RaiseScrollIntoView(part);
        }

        public void RaiseScrollIntoView(object item)
        {
            if (item == null)
                return;

            if (item is EntityGroup)
                ScrollGroupIntoView.Raise(this, new EventArgs<object>(item));
            else
                ScrollIntoView.Raise(this, new EventArgs<object>(item));
        }

        private IEnumerable<object> GetRows()
        {
            var descriptor = groupingOptions.FirstOrDefault(d => d.DisplayName == GroupBy);
            // States are set on the parts before grouping, so a SelectedState grouping sees the
            // current selection.
            var parts = ModelParts.Parts.ToList();
            UpdateStates(parts);
            if (descriptor == null)
                return parts.Cast<object>();

            var rows = new List<object>();
            var keys = new HashSet<object>();
            // Groups sort by the string form of their key, so "False" comes before "True" for
            // SelectedState and model file names sort alphabetically.
            foreach (var partGroup in parts.GroupBy(descriptor.KeySelector).OrderBy(g => Convert.ToString(g.Key)))
            {
                EntityGroup group;
                if (!groups.TryGetValue(partGroup.Key, out group))
                {
                    // A group is created only for a key not seen before, so an existing group
                    // keeps its IsExpanded value.
                    group = new EntityGroup(this) { Name = partGroup.Key };
                    groups.Add(partGroup.Key, group);
                }

                keys.Add(partGroup.Key);
                // Parts are replaced on every rebuild, so a reused group lists only its current
                // parts.
                group.Parts = partGroup.ToList();
                rows.Add(group);
                if (group.IsExpanded)
                    rows.AddRange(group.Parts);
            }

            // ToList comes first because Except reads groups.Keys lazily, and removing entries
            // while those keys are enumerated would throw.
            foreach (var key in groups.Keys.Except(keys).ToList())
                groups.Remove(key);
            return rows;
        }

        private void UpdateStates()
        {
            // Every part's flags are set before any group is asked to refresh.
            UpdateStates(ModelParts.Parts.ToList());
            foreach (var group in groups.Values)
            {
                group.RefreshVisiblity();
                group.RefreshSelection();
                group.RefreshHightlighting();
            }
        }

        /// <summary>
        /// A part is visible, selected or highlighted when its own object is.
        /// </summary>
        private void UpdateStates(IEnumerable<ModelPart> parts)
        {
            // Hash sets give constant-time lookups, so the loop costs time in proportion to the
            // number of parts rather than parts times objects.
            var hidden = new HashSet<ReferenceObject>(Workspace.Objects.Hidden);
            var selected = new HashSet<ReferenceObject>(Workspace.Objects.Selected);
            var highlighted = new HashSet<ReferenceObject>(Workspace.Objects.Highlighted);
            foreach (var part in parts)
            {
                part.IsVisible = !hidden.Contains(part.ReferenceObject);
                part.IsSelected = selected.Contains(part.ReferenceObject);
                part.IsHighlighted = highlighted.Contains(part.ReferenceObject);
            }
        }
    }
}
