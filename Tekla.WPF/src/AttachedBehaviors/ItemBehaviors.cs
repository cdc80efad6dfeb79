/*
 * Attached properties that turn item interactions in an ItemsControl or ListBox into command calls
 * or menu openings. Each registration callback runs when AttachedProperty.Register passes a
 * non-null value, and it subscribes input handlers that close over that value. Activation (double
 * tap, double click, Return) and single selection (tap, left release) map the event source to its
 * item container and pass that container to the command. ItemsSelectedCommand passes the
 * SelectedItems list instead.
 */
namespace Tekla.WPF.AttachedBehaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public static class ItemBehaviors
    {
        public static readonly DependencyProperty ItemActivatedCommandProperty = AttachedProperty.Register<ItemsControl, ICommand>
        (
            "ItemActivatedCommand",typeof(ItemBehaviors), null,
            (element, command) => 
            {
                // The time of the last touch-down in milliseconds and the container it hit are
                // shared by the three handlers below, so that two taps can pair into one
                // activation.
                int timestamp = 0;
                DependencyObject touchedItem = null;
                element.TouchDown += (_, e) => 
                {
                    if (e.OriginalSource is DependencyObject source)
                    {
                        var item = element.ContainerFromElement(source);
                        // A second tap fires only on the same container within 800 ms of the
                        // previous touch-down. For example, taps at 1000 and 1500 on one row
                        // execute, but taps at 1000 and 1900 do not. A tap outside any item sets
                        // touchedItem to null.
                        if (item != null && item == touchedItem && e.Timestamp - timestamp <= 800 && command.CanExecute(touchedItem))
                            command.Execute(touchedItem);
                        touchedItem = item;
                    }
                    timestamp = e.Timestamp;
                };
                element.MouseDoubleClick += (_, e) => 
                {
                    ActivateItem(element, e, command);
                    // Clearing the remembered container stops a tap that comes right after a click
                    // or a Return activation from pairing with an earlier tap.
                    touchedItem = null;
                };
                element.KeyDown += (_, e) => 
                {
                    // Other keys pass through and are not marked handled.
                    if (e.Key != Key.Return)
                        return;
                    ActivateItem(element, e, command);
                    touchedItem = null;
                };
            }
        );

        public static readonly DependencyProperty ItemSelectedCommandProperty = AttachedProperty.Register<ItemsControl, ICommand>
        (
            "ItemSelectedCommand", typeof(ItemBehaviors), null,
            (element, command) => 
            {
                element.TouchDown += (_, e) => 
                {
                    // A single tap over an item container executes the command with that
                    // container. Touches outside any item do nothing.
                    if (e.OriginalSource is DependencyObject source && element.ContainerFromElement(source) is DependencyObject item)
                        command.Execute(item);
                };
                element.MouseLeftButtonUp += (_, e) => 
                {
                    if (e.OriginalSource is DependencyObject source && element.ContainerFromElement(source) is DependencyObject item)
                        command.Execute(item);
                };
            }
        );

        public static readonly DependencyProperty MultiItemContextMenuProperty = AttachedProperty.Register<ListBox, ContextMenu>
        (
            "MultiItemContextMenu", typeof(ItemBehaviors), null,
            (element, contextMenu) =>
            {
                // The menu's DataContext is the ListBox, so menu bindings can reach its
                // SelectedItems.
                contextMenu.DataContext = element;
                element.PreviewMouseRightButtonUp += (_, e) => 
                {
                    // With two or more selected items the menu opens here and the event is marked
                    // handled. With zero or one, the event stays unhandled so normal right-click
                    // handling runs.
                    if (element.SelectedItems.Count > 1)
                    {
                        contextMenu.IsOpen = true;
                        e.Handled = true;
                    }
                    else
                        e.Handled = false;
                };
            }
        );

        public static readonly DependencyProperty ItemsSelectedCommandProperty = AttachedProperty.Register<ListBox, ICommand>
        (
            "ItemsSelectedCommand", typeof(ItemBehaviors), null,
            (listbox, command) => 
            {
                listbox.SelectionChanged += (s, e) => 
                {
                    // Every selection change, including deselecting all, passes the live
                    // SelectedItems list rather than only the added or removed items.
                    command.Execute(listbox.SelectedItems);
                };
            }
        );

        public static void SetItemActivatedCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(ItemActivatedCommandProperty, value);
        }

        public static ICommand GetItemActivatedCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(ItemActivatedCommandProperty);
        }

        public static void SetItemSelectedCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(ItemSelectedCommandProperty, value);
        }

        public static ICommand GetItemSelectedCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(ItemSelectedCommandProperty);
        }

        public static void SetMultiItemContextMenu(DependencyObject source, ContextMenu value)
        {
            source.SetValue(MultiItemContextMenuProperty, value);
        }

        public static ContextMenu GetMultiItemContextMenu(DependencyObject source)
        {
            return (ContextMenu)source.GetValue(MultiItemContextMenuProperty);
        }

        public static void SetItemsSelectedCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(ItemsSelectedCommandProperty, value);
        }

        public static ICommand GetItemsSelectedCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(ItemsSelectedCommandProperty);
        }

        /// <summary>
        /// The double-click and Return paths share this lookup, which runs the command only when a
        /// container is found and CanExecute accepts it.
        /// </summary>
        private static void ActivateItem(ItemsControl element, InputEventArgs inputEventArg, ICommand command)
        {
            if (inputEventArg.OriginalSource is DependencyObject source)
            {
                var item = element.ContainerFromElement(source);
                if (item != null && command.CanExecute(item))
                    command.Execute(item);
            }
        }
    }
}
