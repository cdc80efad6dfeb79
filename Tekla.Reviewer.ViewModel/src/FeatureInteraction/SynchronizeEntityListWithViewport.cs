/*
 * Keeps the entity table and the 3D viewport in step in both directions for selection and
 * highlighting. Table selection changes are copied into the viewport's selected set, and viewport
 * selection changes make the table recompute its actual selection. Table highlight is copied to
 * the viewport, and viewport highlight is mapped back to table rows and groups.
 * EntityList.SelectionBusy and _highlightBusy guard each direction so an update made here does not
 * echo back. The four collection handlers are attached only while the table is visible, and a
 * viewport double-click expands the group holding the first selected entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using Tekla.CollectionExtensions;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.ViewModel.Entities;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Settings;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    public sealed class SynchronizeEntityListWithViewport : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The tick handler is wired once here, while the collection handlers are attached and
        /// detached with table visibility.
        /// </summary>
        public SynchronizeEntityListWithViewport()
        {
            highlightTimer.Tick += OnHighlightTimerTick;
        }

        public void OnImportsSatisfied()
        {
            AttachEvents();
            ModelView.ModelViewLeftDoubleClicked += OnSelectableItemLeftDblClicked;
            EntityList.PropertyChanged += OnEntityListPropertyChanged;
        }

        void OnEntityListPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsViewVisible")
                if (EntityList.IsViewVisible)
                {
                    // The table is switched to visible: synch from viewport

                    // Detach and re-attach event handlers to prevent multiple handlers from being added
                    DetachEvents();
                    AttachEvents();

                    // The viewport may have changed while handlers were detached, so the table's
                    // selection is recomputed from it right away.
                    OnViewportSelectedItemsChanged();
                }
                else
                    // The table is switched to invisible: remove event handlers to improve performance
                    DetachEvents();
        } 

        /// <summary>
        /// Set while a highlight is copied in either direction, so the collection-changed event
        /// this raises on the other side returns early instead of copying back.
        /// </summary>
        bool _highlightBusy;

        private void AttachEvents()
        {
            EntityList.SelectedItems.AddCollectionChangedHandler(OnSelectedItemsChanged);
            EntityList.HighlightedItems.AddCollectionChangedHandler(OnHighlightedItemsChanged);
            ViewportContext.SelectedItems.AddCollectionChangedHandler(OnViewportSelectedItemsChanged);
            ViewportContext.HighlightedItems.AddCollectionChangedHandler(OnViewportHighlightedItemsChanged);
        }

        private void DetachEvents()
        {
            EntityList.SelectedItems.RemoveCollectionChangedHandler(OnSelectedItemsChanged);
            EntityList.HighlightedItems.RemoveCollectionChangedHandler(OnHighlightedItemsChanged);
            ViewportContext.SelectedItems.RemoveCollectionChangedHandler(OnViewportSelectedItemsChanged);
            ViewportContext.HighlightedItems.RemoveCollectionChangedHandler(OnViewportHighlightedItemsChanged);
        }

        private void OnSelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A viewport-driven update is in progress, so this change came from it and is not sent
            // back.
            if (EntityList.SelectionBusy) return;
            EntityList.SelectionBusy = true;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // entity list selection reset
                    var items = EntityList.SelectedItems
                        .OfType<IEnumerable<ISelectableEntity>>()
                        .SelectMany(p => p)
                        .Distinct();
                    // A Reset carries no item lists, so the whole current table selection is
                    // flattened through each row's entities and passed as one distinct set.
                    ViewportContext.SelectedItems.IntersectUnionWith(items);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // entity list selection added
                    if (e.NewItems != null)
                    {
                        // Added items are either rows that enumerate entities, or else only the
                        // first added item that is a collection is unwrapped one level; adding a
                        // list of two EntityItems as one item selects both entities.
                        if (e.NewItems.OfType<IEnumerable<ISelectableEntity>>().Any())
                        {
                            var selection = e.NewItems
                                .OfType<IEnumerable<ISelectableEntity>>()
                                .SelectMany(p => p)
                                .Distinct();
                            ViewportContext.SelectedItems.UnionWith(selection);
                        }
                        else
                        {
                            var selection = e.NewItems
                                .OfType<IEnumerable<object>>()
                                .FirstOrDefault();
                            if (selection != null)
                                ViewportContext.SelectedItems.UnionWith(
                                    selection.OfType<IEnumerable<ISelectableEntity>>()
                                        .SelectMany(p => p)
                                        .Distinct());
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    // entity list selection removed
                    if (e.OldItems != null)
                    {
                        var selection = e.OldItems
                            .OfType<IEnumerable<ISelectableEntity>>()
                            .SelectMany(p => p)
                            .Distinct();
                        // The removed rows' entities are taken out of the viewport selection.
                        ViewportContext.SelectedItems.ExceptWith(selection);
                    }
                    break;
            }
            // Runs for every action, including Move and Replace, which change nothing in the
            // viewport, so the actual selection is recomputed before the guard is cleared.
            EntityList.UpdateActualSelection();
            EntityList.SelectionBusy = false;
        }

        /// <summary>
        /// Default parameters let this run both as a collection handler and as a direct call when
        /// the table becomes visible.
        /// </summary>
        void OnViewportSelectedItemsChanged(object sender = null,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e = null)
        {
            // viewport selection changed
            if (EntityList.SelectionBusy) return;
            EntityList.SelectionBusy = true;
            EntityList.UpdateActualSelection();
            // Grouping by selection state depends on the selection just recomputed, so groups are
            // rebuilt only in that mode.
            if (EntityList.GroupBy == "Selected State")
                // Update groupings based on selection if currently grouped by selection
                EntityList.RefreshGroupings();
            EntityList.SelectionBusy = false;
        }

        /// <summary>
        /// Copying a group highlight is deferred by 350 ms through this timer, while an item
        /// highlight is copied at once.
        /// </summary>
        readonly DispatcherTimer highlightTimer = new DispatcherTimer
                                        {
                                            Interval = TimeSpan.FromMilliseconds(350),
                                        };

        private void OnHighlightedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_highlightBusy) return;
            //entity list highlight changed
            if (EntityList.HighlightedItems.FirstOrDefault() is EntityGroup)
            {
                highlightTimer.Start();
            }
            else
                OnHighlightTimerTick();
        }

        private void OnHighlightTimerTick(object sender = null, EventArgs eventArgs = null)
        {
            // Stopped first so each start gives at most one copy; nothing is copied while a
            // selection update or another highlight copy is running.
            highlightTimer.Stop();
            if (!EntityList.SelectionBusy && !_highlightBusy)
            {
                // entity list highlight changed
                _highlightBusy = true;
                // Highlighted rows and groups are flattened to their distinct entities, so a
                // highlighted group highlights every entity in it.
                ViewportContext.HighlightedItems.IntersectUnionWith(
                    EntityList.HighlightedItems.OfType<IEnumerable<ISelectableEntity>>().SelectMany(p => p).Distinct());
                _highlightBusy = false;
            }
        }

        private void OnViewportHighlightedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            //Viewport highlight changed
            if (_highlightBusy) return;
            _highlightBusy = true;
            // The set keeps each row once. A group is added when any of its entities is
            // highlighted; a group with entities A and B qualifies when only B is highlighted.
            var newItems = new HashSet<IViewModelItem>();
            foreach (var item in EntityList.Items)
            {
                if (item is EntityGroup)
                {
                    var group = item as EntityGroup;
                    var selectables = group.Entities.Select(p => p.SelectableEntity).ToHashSet();
                    if (selectables.Any(p => ViewportContext.HighlightedItems.Contains(p)))
                    {
                        newItems.Add(group);
                    }
                }
                // EntityItem is sealed, so groups never pass this cast; for a row, the superset
                // test on its single entity equals a Contains check.
                var entity = item as EntityItem;
                if (entity != null)
                {
                    if (ViewportContext.HighlightedItems.IsSupersetOf(entity.OfType<ISelectableEntity>()))
                    {
                        newItems.Add(entity);
                    }
                }
            }
            EntityList.HighlightedItems.IntersectUnionWith(newItems);
            _highlightBusy = false;
        }


        /// <summary>
        /// Acts only when the double-clicked item is an ISelectableEntity; the group chosen is the
        /// first one containing the first viewport-selected item.
        /// </summary>
        private void OnSelectableItemLeftDblClicked(object sender, SelectableItemEventArgs e)
        {
            // Only bring entities that are hidden within a group to the top.
            var selectableEntity = e.SelectableItem as ISelectableEntity;
            if (selectableEntity != null)
            {
                var groups = EntityList.Items.OfType<EntityGroup>();
                var selectedGroup = groups.FirstOrDefault(
                    g => g.Contains(ViewportContext.SelectedItems.FirstOrDefault()));
                // Collapse all groups before expanding the selected items group to avoid
                // the possibility of expanding multiple groups.
                foreach (var group in groups.ToList())
                {
                    // If no group holds that item, every group ends collapsed.
                    if (group == selectedGroup)
                        group.IsExpanded = true;
                    else
                        group.IsExpanded = false;
                }
                // Scrolls to the first selected plain row; selected groups are skipped by the type
                // filter.
                EntityList.RaiseScrollIntoView(EntityList.SelectedItems.OfType<EntityItem>().FirstOrDefault());
            }
        }

        [Import(typeof(IViewportContext))]
        public IViewportContext ViewportContext { get; set; }

        [Import(typeof(EntityList))]
        public EntityList EntityList { get; set; }

        [Import(typeof(IModelView))]
        public IModelView ModelView { get; set; }
    }
}
