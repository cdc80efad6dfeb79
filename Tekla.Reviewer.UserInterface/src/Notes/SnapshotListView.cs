namespace Tekla.Reviewer.UserInterface.Notes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Tekla.Reviewer.UserInterface.Shell;
    using Tekla.WPF;

    /// <summary>
    /// A list for snapshots.
    /// </summary>
    internal class SnapshotListView : ListView
    {
        /// <summary>
        /// Identifies the <see cref="ItemActivatedCommand"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ItemActivatedCommandProperty =
            DependencyProperty.Register("ItemActivatedCommand", typeof(ICommand), typeof(SnapshotListView));

        /// <summary>
        /// Identifies the <see cref="SaveItemCommand"/> dependency property
        /// </summary>
        public static readonly DependencyProperty SaveItemCommandProperty =
            DependencyProperty.Register("SaveItemCommand", typeof(ICommand), typeof(SnapshotListView));

        /// <summary>
        /// Identifies the <see cref="RemoveItemCommand"/> dependency property
        /// </summary>
        public static readonly DependencyProperty RemoveItemCommandProperty =
            DependencyProperty.Register("RemoveItemCommand", typeof(ICommand), typeof(SnapshotListView));

        /// <summary>
        /// Identifies the <see cref="Editability"/> dependency property
        /// </summary>
        public static readonly DependencyProperty EditabilityProperty =
            DependencyProperty.Register("Editability", typeof(bool), typeof(SnapshotListView));

        /// <summary>
        /// Identifies the <see cref="Openable"/> dependency property
        /// </summary>
        public static readonly DependencyProperty OpenableProperty =
            DependencyProperty.Register("Openable", typeof(bool), typeof(SnapshotListView));

        /// <summary>
        /// Initializes the <see cref="SnapshotListView"/> class.
        /// </summary>
        static SnapshotListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SnapshotListView),
                new FrameworkPropertyMetadata(typeof(SnapshotListView)));
        }

        /// <summary>
        /// Gets or sets a command that is executed when an item is activated.
        /// </summary>
        public ICommand ItemActivatedCommand
        {
            get { return this.GetValue(ItemActivatedCommandProperty) as ICommand; }
            set { this.SetValue(ItemActivatedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets a command that is executed when a snapshot will be saved.
        /// </summary>
        public ICommand SaveItemCommand
        {
            get { return this.GetValue(SaveItemCommandProperty) as ICommand; }
            set { this.SetValue(SaveItemCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets a command that is executed when a snapshot will be removed.
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get { return this.GetValue(RemoveItemCommandProperty) as ICommand; }
            set { this.SetValue(RemoveItemCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets condition whether or not items can be edited.
        /// </summary>
        public bool Editability
        {
            get { return (bool)this.GetValue(EditabilityProperty); }
            set { this.SetValue(EditabilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets condition whether or not items can be opened.
        /// </summary>
        public bool Openable
        {
            get { return (bool)this.GetValue(OpenableProperty); }
            set { this.SetValue(OpenableProperty, value); }
        }

        /// <summary>
        /// Is called when template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The click handler is added through the item container style, so every generated item
            // receives it.
            this.ModifyItemContainerStyle(style => style.Setters.Add(new EventSetter(MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnItemMouseClick))));
        }

        /// <summary>
        /// Is called when mouse button is pressed on item.
        /// </summary>
        /// <param name="sender">Item that was clicked</param>
        /// <param name="e">Data about the event</param>
        protected void OnItemMouseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var item = sender as ListViewItem;
            // Activates only with exactly one selected item, so clicks while several items are
            // selected do nothing.
            if (item != null && this.SelectedItems.Count == 1)
            {
                this.OnItemActivated(item.DataContext);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Is called when key is pressed down.
        /// </summary>
        /// <param name="e">Data about the event</param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return and Space activate the selected item, and the key is marked handled so
                // the base list does not process it again.
                case Key.Return:
                case Key.Space:
                    if (this.SelectedItem != null)
                    {
                        this.OnItemActivated(this.SelectedItem);
                        e.Handled = true;
                    }

                    break;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Is called when selection is changed.
        /// </summary>
        /// <param name="e">Data about the event</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Selecting a single item also activates it, so changing selection by keyboard or code
            // runs the command too.
            if (this.SelectedItems.Count == 1)
            {
                this.OnItemActivated(this.SelectedItem);
            }
        }

        /// <summary>
        /// Is called when item is activated.
        /// </summary>
        /// <param name="item">Activated item.</param>
        protected virtual void OnItemActivated(object item)
        {
            // Nothing runs before the control is loaded, so selection set during startup does not
            // fire the command.
            if (this.IsLoaded && this.ItemActivatedCommand != null && this.ItemActivatedCommand.CanExecute(item))
            {
                this.ItemActivatedCommand.Execute(item);
            }
        }
    }
}
