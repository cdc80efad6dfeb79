/*
 * Keeps a tree view's selected and highlighted nodes in step with a model view's selected and
 * highlighted item sets, in both directions. Tree-side changes are turned into selectable items
 * and written into the model view. Model-view changes are mapped back to tree nodes through
 * GetSynchronizedSet. Each handler detaches the handler for the opposite direction before writing
 * and reattaches it afterwards, so one change is not echoed back. The shared
 * _oldModelViewSelection holds the last model-view selection, so that only the difference is
 * applied to the tree.
 */
namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;

    using Tekla.Common.Geometry.Boxes;
    using Tekla.Reviewer.Services;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.WPF;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.Documents;

    /// <summary>
    /// Abstract base whose subclasses can override the two GetSelectableItemsFromTreeItem methods
    /// to say which selectable items a tree item stands for.
    /// </summary>
    internal abstract class ModelViewSynchronizedTreeViewBase :
        CustomTreeViewBase
    {
        #region Constructors

        protected ModelViewSynchronizedTreeViewBase()
        {
            // These tree-side handlers are attached once here and are not removed on Unloaded,
            // unlike the model-view handlers.
            Extensions.AddCollectionChangedHandler(this.SelectedItems, this.OnSelectedItemsCollectionChanged);
            Extensions.AddCollectionChangedHandler(this.HighlightedItems, this.OnHighlightedItemsCollectionChanged);
            Extensions.AddCollectionChangedHandler(this.Items, this.OnTreeItemsChanged);
            this.Unloaded += (sender, e) =>
            {
                // Loaded and Unloaded are routed events, so events raised by child elements are
                // ignored here.
                if (!ReferenceEquals(e.OriginalSource, sender))
                {
                    return;
                }

                this._visibleItems.Clear();

                if (this._modelView != null)
                {
                    Extensions.RemoveCollectionChangedHandler(
                        this._modelView.SelectedItems, this.OnModelViewSelectedChanged);
                    Extensions.RemoveCollectionChangedHandler(
                        this._modelView.HighlightedItems, this.OnModelViewHighLightedChanged);
                }
            };
            this.Loaded += (sender, e) =>
            {
                if (!ReferenceEquals(e.OriginalSource, sender))
                {
                    return;
                }

                // Removing the handlers before adding them keeps a second Loaded from subscribing
                // them twice.
                if (this._modelView != null)
                {
                    Extensions.RemoveCollectionChangedHandler(
                        this._modelView.SelectedItems, this.OnModelViewSelectedChanged);
                    Extensions.RemoveCollectionChangedHandler(
                        this._modelView.HighlightedItems, this.OnModelViewHighLightedChanged);
                    Extensions.AddCollectionChangedHandler(
                        this._modelView.SelectedItems, this.OnModelViewSelectedChanged);
                    Extensions.AddCollectionChangedHandler(
                        this._modelView.HighlightedItems, this.OnModelViewHighLightedChanged);
                    // Pulls the model view's current selection into the tree straight away,
                    // because changes made while unloaded were not observed.
                    this.OnModelViewSelectedChanged();
                }
            };
        }

        #endregion

        #region Public Members

        public IModelView ModelView
        {
            get
            {
                return this._modelView;
            }

            set
            {
                // The setter wires no handlers; a new model view is subscribed on the next Loaded
                // or the next tree-side change.
                if (value != this._modelView)
                {
                    this._modelView = value;
                }
            }
        }

        public ISelectableItemIndex SelectableItemIndex { get; set; }

        /// <summary>
        /// For tree updates, only instances of the concrete SelectableItem type map to themselves;
        /// anything else maps to no items.
        /// </summary>
        public virtual IEnumerable<ISelectableItem> GetSelectableItemsFromTreeItemForTreeUpdate(object item)
        {
            IEnumerable<ISelectableItem> returnValue = Enumerable.Empty<ISelectableItem>();

            if (item is SelectableItem)
            {
                return new List<ISelectableItem>() { item as ISelectableItem };
            }

            return returnValue;
        }

        /// <summary>
        /// For model-view updates, any ISelectableItem maps to itself, which is wider than the
        /// tree-update rule above.
        /// </summary>
        public virtual IEnumerable<ISelectableItem> GetSelectableItemsFromTreeItemForModelViewUpdate(object item)
        {
            IEnumerable<ISelectableItem> returnValue = Enumerable.Empty<ISelectableItem>();

            if (item is ISelectableItem)
            {
                return new List<ISelectableItem>() { item as ISelectableItem };
            }

            return returnValue;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Intersecting and then uniting leaves _visibleItems equal to selected plus highlighted,
        /// while raising changes only for items that leave or enter. For example, {A,B} with new
        /// {B,C} removes A and adds C, and leaves B alone.
        /// </summary>
        private void UpdateVisibleItems(
            IEnumerable<ISelectableItem> selected, IEnumerable<ISelectableItem> highlighted)
        {
            ISet<ISelectableItem> visibleItems = new HashSet<ISelectableItem>(selected);
            visibleItems.UnionWith(highlighted);
            this._visibleItems.IntersectWith(visibleItems);
            this._visibleItems.UnionWith(visibleItems);
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._modelView != null)
            {
                Extensions.RemoveCollectionChangedHandler(
                    this.ModelView.SelectedItems, this.OnModelViewSelectedChanged);
            }

            // Both sets are rebuilt from the whole tree rather than from the event arguments, so
            // the result does not depend on which items changed.
            var selected = (from item in this.GetFlattenedTreeNodes().Intersect(this.SelectedItems)
                           select item.BindedItem).SelectMany(GetSelectableItemsFromTreeItemForModelViewUpdate).ToList();
            var highlighted = (from item in this.GetFlattenedTreeNodes().Intersect(this.HighlightedItems)
						               select item.BindedItem).SelectMany(GetSelectableItemsFromTreeItemForModelViewUpdate).ToList();
            this.UpdateVisibleItems(selected, highlighted);

            if (this.ModelView != null)
            {
                // The same intersect-then-union pattern mirrors the tree selection into the model
                // view with minimal change notifications.
                this.ModelView.SelectedItems.IntersectWith(selected);
                this.ModelView.SelectedItems.UnionWith(selected);
                // Recording this state as the old model-view selection keeps the next model-view
                // change from re-applying the tree's own edit as a difference.
                this._oldModelViewSelection.IntersectWith(this.ModelView.SelectedItems);
                this._oldModelViewSelection.UnionWith(this.ModelView.SelectedItems);
                // The handler is attached again only when a model view is present.
                Extensions.AddCollectionChangedHandler(this._modelView.SelectedItems, this.OnModelViewSelectedChanged);
            }
        }

        private void OnHighlightedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._modelView != null)
            {
                Extensions.RemoveCollectionChangedHandler(this._modelView.HighlightedItems, this.OnModelViewHighLightedChanged);
            }

            var selected = (from item in this.GetFlattenedTreeNodes().Intersect(this.SelectedItems)
						               select item.BindedItem).SelectMany(GetSelectableItemsFromTreeItemForModelViewUpdate).ToList();
            var highlighted = (from item in this.GetFlattenedTreeNodes().Intersect(this.HighlightedItems)
						               select item.BindedItem).SelectMany(GetSelectableItemsFromTreeItemForModelViewUpdate).ToList();
            this.UpdateVisibleItems(selected, highlighted);

            if (this.ModelView != null)
            {
                // Highlights have no "old" set, so a model-view highlight change later replaces
                // the tree's highlights wholesale.
                this.ModelView.HighlightedItems.IntersectWith(highlighted);
                this.ModelView.HighlightedItems.UnionWith(highlighted);
                Extensions.AddCollectionChangedHandler(this._modelView.HighlightedItems, this.OnModelViewHighLightedChanged);
            }
        }

        private void OnModelViewHighLightedChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When the tree has no items, the change is dropped; only the selection is replayed
            // later, on Loaded.
            if (this.ModelView != null && 
                this.Items != null &&
                this.Items.Count > 0)
            {
                Extensions.RemoveCollectionChangedHandler(this.HighlightedItems, this.OnHighlightedItemsCollectionChanged);

                var toSync = this.GetSynchronizedSet(this.ModelView.HighlightedItems);

                this.HighlightedItems.IntersectWith(toSync);
                this.HighlightedItems.UnionWith(toSync);
                Extensions.AddCollectionChangedHandler(this.HighlightedItems, this.OnHighlightedItemsCollectionChanged);
            }
        }


        private void OnModelViewSelectedChanged(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            if (this.ModelView != null && 
                this.Items != null &&
                this.Items.Count > 0)
            {
                Extensions.RemoveCollectionChangedHandler(this.SelectedItems, this.OnSelectedItemsCollectionChanged);

                // Only differences are applied. With old {A,B} and new {B,C}, the nodes for C are
                // added and the nodes for A removed, so tree-only selections of nodes tied to B
                // survive.
                if (this.ModelView.SelectedItems.Any())
                {
                    // Union.
                    var toUnion = this.ModelView.SelectedItems.Except(this._oldModelViewSelection).ToHashSet();
                    var selection = this.GetSynchronizedSet(toUnion);
                    this.SelectedItems.UnionWith(selection);

                    // Except.
                    var toExcept = this._oldModelViewSelection.Except(this.ModelView.SelectedItems).ToHashSet();
                    selection = this.GetSynchronizedSet(toExcept);
                    this.SelectedItems.ExceptWith(selection);
                }
                else
                {
                    // An empty model-view selection clears every tree selection, including nodes
                    // that have no model-view counterpart.
                    this.SelectedItems.Clear();
                }
                // Brings the remembered selection up to date so the next call diffs against the
                // current state.
                this._oldModelViewSelection.IntersectWith(this.ModelView.SelectedItems);
                this._oldModelViewSelection.UnionWith(this.ModelView.SelectedItems);
                Extensions.AddCollectionChangedHandler(this.SelectedItems, this.OnSelectedItemsCollectionChanged);
            }
        }

        /// <summary>
        /// A Note node matches when it is among the Primitives of an INoteInfo carried as the
        /// DataObject of a markup in the set; a DocumentFile node matches the same way through
        /// IDocumentInfo. Any other node matches when its tree-update items are all in the set. The
        /// Count check is needed because an empty item list is a subset of any set, so without it
        /// every node with no selectable items would match.
        /// </summary>
        private ISet<ICustomTreeViewNode> GetSynchronizedSet(ISet<ISelectableItem> setToSynchronize)
        {
            return this.GetFlattenedTreeNodes()
                .Where(
                    p =>
                    (p.BindedItem is Note && 
                        setToSynchronize.OfType<ISelectableMarkup>().Select(markup => markup.DataObject).OfType<INoteInfo>()
                            .Select(r => r.Primitives)
                            .SelectMany(q => q)
                            .Contains(p.BindedItem)) ||
                    (p.BindedItem is DocumentFile && 
                        setToSynchronize.OfType<ISelectableMarkup>().Select(markup => markup.DataObject).OfType<IDocumentInfo>()
                            .Select(r => r.Primitives)
                            .SelectMany(q => q)
                            .Contains(p.BindedItem)) ||
                    (!(p.BindedItem is Note) && 
                        !(p.BindedItem is DocumentFile) && 
                        setToSynchronize.IsSupersetOf(this.GetSelectableItemsFromTreeItemForTreeUpdate(p.BindedItem)) &&
                        this.GetSelectableItemsFromTreeItemForTreeUpdate(p.BindedItem).Count() > 0)).ToHashSet();
        }

        private void OnTreeItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a Reset clears the visible items; Add and Remove leave them to the next
            // selection or highlight change.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this._visibleItems.Clear();
            }
        }

        private IModelView _modelView;

        /// <summary>
        /// The model-view selection as last applied, used by OnModelViewSelectedChanged to compute
        /// what was added and removed.
        /// </summary>
        private HashSet<ISelectableItem> _oldModelViewSelection = new HashSet<ISelectableItem>();

        /// <summary>
        /// The union of the items behind the selected and highlighted nodes; it is cleared on
        /// Unloaded and on a tree Reset.
        /// </summary>
        private readonly ObservableSet<ISelectableItem> _visibleItems = new ObservableSet<ISelectableItem>();

        #endregion
    }
}
