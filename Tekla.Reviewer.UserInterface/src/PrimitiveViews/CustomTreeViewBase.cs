/*
 * A TreeView that keeps its own selection and hover-highlight sets of ICustomTreeViewNode data
 * items and does not rely on the containers' built-in selection. Mouse-up and mouse-move read the
 * DataContext of the TreeViewItem under the pointer and update SelectedItems or HighlightedItems.
 * Every change to either set walks all nodes breadth-first and copies set membership into each
 * node's ItemIsSelected or ItemIsHighlighted flag. With MultiSelect on (the default), Ctrl-click
 * toggles single items, and a plain click replaces the selection.
 */
namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.WPF;

    internal class CustomTreeViewBase : TreeView
    {
        /// <summary>
        /// Registered as an attached property whose default is true, so multi-selection is enabled
        /// unless a style or binding turns it off.
        /// </summary>
        public static readonly DependencyProperty MultiSelectProperty =
            DependencyProperty.RegisterAttached(
                "MultiSelect",
                typeof(bool),
                typeof(CustomTreeViewBase),
                new UIPropertyMetadata(true));

        static CustomTreeViewBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTreeViewBase), new FrameworkPropertyMetadata(typeof(CustomTreeViewBase)));
        }

        public CustomTreeViewBase()
        {
            this.SelectedItems = new ObservableSet<ICustomTreeViewNode>();
            this.HighlightedItems = new ObservableSet<ICustomTreeViewNode>();

            // Subscribing here means every change to a set, including Clear, resyncs the node
            // flags.
            this.SelectedItems.CollectionChanged += this.OnSelectedItemsCollectionChanged;
            this.HighlightedItems.CollectionChanged += this.OnHighlightedItemsCollectionChanged;
        }

        public ObservableSet<ICustomTreeViewNode> SelectedItems { get; private set; }

        public ObservableSet<ICustomTreeViewNode> HighlightedItems { get; private set; }

        public bool MultiSelect
        {
            get { return (bool)this.GetValue(MultiSelectProperty); }
            set { this.SetValue(MultiSelectProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            TreeViewItem item = e.OriginalSource.FindParent<TreeViewItem>();

            if (item != null)
            {
                var data = item.DataContext as ICustomTreeViewNode;
                // A container whose DataContext is not an ICustomTreeViewNode passes null, and
                // HandleSelection then does nothing.
                this.HandleSelection(item, data);
            }
        }

        private void HandleSelection(TreeViewItem treeViewItem, ICustomTreeViewNode item)
        {
            if (item != null)
            {
                // Without Ctrl, or with MultiSelect off, the old selection is dropped first. For
                // example, a plain click on A when {A} is selected clears the set and then re-adds
                // A, so A stays selected. Ctrl-click on A when {A, B} is selected skips the clear
                // and removes A, leaving {B}.
                if (!this.MultiSelect || !(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    // There can only be one item selected at a time.
                    foreach (var selectedItem in this.SelectedItems)
                    {
                        selectedItem.ItemIsSelected = false;
                    }

                    this.SelectedItems.Clear();
                }

                if (!this.SelectedItems.Contains(item))
                {
                    if (treeViewItem != null)
                    {
                        // Clears the container's own IsSelected, so the visible selection state
                        // comes only from the node flags.
                        treeViewItem.IsSelected = false;
                    }

                    this.SelectedItems.Add(item);
                }
                else
                {
                    this.SelectedItems.Remove(item);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            TreeViewItem item = e.OriginalSource.FindParent<TreeViewItem>();

            if (item != null)
            {
                var data = item.DataContext as ICustomTreeViewNode;
                this.HandleHighlighting(data);
            }

            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // Clears the highlight when the pointer leaves the tree, so no node stays highlighted.
            this.HighlightedItems.Clear();
        }

        private void HandleHighlighting(ICustomTreeViewNode item)
        {
            // Replaces the set only when the hovered item changes, so moving within one item
            // raises no change events.
            if (!this.HighlightedItems.Contains(item))
            {
                this.HighlightedItems.Clear();
                this.HighlightedItems.Add(item);
            }
        }

        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var node in this.GetFlattenedTreeNodes())
            {
                // Scans every node on each change, so the cost grows with the size of the tree.
                node.ItemIsSelected = this.SelectedItems.Contains(node);
            }
        }

        private void OnHighlightedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var node in this.GetFlattenedTreeNodes())
            {
                node.ItemIsHighlighted = this.HighlightedItems.Contains(node);
            }
        }

        /// <summary>
        /// Breadth-first: the roots come first in Items order, then their children level by level.
        /// For roots A and B, where A has child A1, the order is A, B, A1. Items that are not
        /// ICustomTreeViewNode are skipped.
        /// </summary>
        public IEnumerable<ICustomTreeViewNode> GetFlattenedTreeNodes()
        {
            var queue = new Queue<ICustomTreeViewNode>();
            var list = new List<ICustomTreeViewNode>();

            foreach (var item in this.Items.OfType<ICustomTreeViewNode>())
            {
                queue.Enqueue(item);
            }

            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                foreach (var child in node.Children)
                {
                    queue.Enqueue(child);
                }

                list.Add(node);
            }

            return list;
        }
    }
}
