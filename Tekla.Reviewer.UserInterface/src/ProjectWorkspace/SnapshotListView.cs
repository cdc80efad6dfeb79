/*
 * A list view built on DragDropListView that turns item activation into a call of a bindable
 * command, and holds further commands and per-item flags for its style to bind to. Mouse
 * activation is wired in OnApplyTemplate through the item container style, and keyboard activation
 * comes from OnKeyDown. Both paths end in OnItemActivated, which checks CanExecute before Execute.
 * Nothing in this class invokes the create, save or remove commands or reads the two attached
 * flags; it only stores them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.WPF;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    /// <summary>
    /// List of snapshots that turns a click or Return/Space on a single selected item into one call
    /// of ItemActivatedCommand with the item's container.
    /// </summary>
    internal class SnapshotListView : DragDropListView
    {
        static SnapshotListView()
        {
            // Overriding the default style key makes WPF look up a theme style keyed by
            // SnapshotListView instead of reusing the base list view's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SnapshotListView),
                new FrameworkPropertyMetadata(typeof(SnapshotListView)));
        }

        public static readonly DependencyProperty ItemActivatedCommandProperty =
           DependencyProperty.Register("ItemActivatedCommand", typeof(ICommand), typeof(SnapshotListView));

        public static readonly DependencyProperty CreateItemCommandProperty =
           DependencyProperty.Register("CreateItemCommand", typeof(ICommand), typeof(SnapshotListView));

        public static readonly DependencyProperty SaveItemCommandProperty =
           DependencyProperty.Register("SaveItemCommand", typeof(ICommand), typeof(SnapshotListView));

        public static readonly DependencyProperty RemoveItemCommandProperty =
           DependencyProperty.Register("RemoveItemCommand", typeof(ICommand), typeof(SnapshotListView));

        /// <summary>
        /// Attached flag set on ListViewItem containers through SetIsActive and GetIsActive; it
        /// defaults to false until something sets it.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(SnapshotListView), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsActiveAndUpToDateProperty =
            DependencyProperty.RegisterAttached("IsActiveAndUpToDate", typeof(bool), typeof(SnapshotListView), new UIPropertyMetadata(false));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Adds a MouseLeftButtonUp event setter to the item container style, so containers
            // styled by it call OnItemMouseClick with the ListViewItem as sender.
            this.ModifyItemContainerStyle(style =>
            {
                style.Setters.Add(new EventSetter(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemMouseClick)));
            });
        }

        protected void OnItemMouseClick(object sender, MouseButtonEventArgs e)
        {
            // A click activates only when exactly one item is selected; with two or more selected,
            // the event is left unhandled. The type test ignores senders that are not item
            // containers.
            if (sender is ListViewItem item && SelectedItems.Count == 1)
            {
                OnItemActivated(item);
                e.Handled = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Unlike the mouse path, the keyboard path needs only a non-null SelectedItem, so
            // Return or Space activates the primary selection even when several items are
            // selected.
            switch (e.Key)
            {
                case Key.Return:
                case Key.Space:

                    if (SelectedItem != null)
                    {
                        OnItemActivated(ItemContainerGenerator.ContainerFromItem(SelectedItem));
                        e.Handled = true;
                    }

                    break;
            }

            // The base handler runs for every key, including a Return or Space already marked
            // handled above.
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Receives the item container rather than the data item. Does nothing when no command is
        /// bound or when CanExecute returns false.
        /// </summary>
        protected virtual void OnItemActivated(object item)
        {
            if (ItemActivatedCommand != null && ItemActivatedCommand.CanExecute(item))
            {
                ItemActivatedCommand.Execute(item);
            }
        }

        public ICommand ItemActivatedCommand
        {
            get { return GetValue(ItemActivatedCommandProperty) as ICommand; }
            set { SetValue(ItemActivatedCommandProperty, value); }
        }

        public ICommand CreateItemCommand
        {
            get { return GetValue(CreateItemCommandProperty) as ICommand; }
            set { SetValue(CreateItemCommandProperty, value); }
        }

        public ICommand SaveItemCommand
        {
            get { return GetValue(SaveItemCommandProperty) as ICommand; }
            set { SetValue(SaveItemCommandProperty, value); }
        }

        public ICommand RemoveItemCommand
        {
            get { return GetValue(RemoveItemCommandProperty) as ICommand; }
            set { SetValue(RemoveItemCommandProperty, value); }
        }

        public static bool GetIsActive(ListViewItem item)
        {
            return (bool)item.GetValue(IsActiveProperty);
        }

        public static void SetIsActive(ListViewItem item, bool value)
        {
            item.SetValue(IsActiveProperty, value);
        }

        public static bool GetIsActiveAndUpToDate(ListViewItem item)
        {
            return (bool)item.GetValue(IsActiveAndUpToDateProperty);
        }

        public static void SetIsActiveAndUpToDate(ListViewItem item, bool value)
        {
            item.SetValue(IsActiveAndUpToDateProperty, value);
        }
    }
}
