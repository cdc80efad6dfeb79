/*
 * Attached ICommand properties that forward mouse events from a UIElement to a command. Each
 * property-changed callback goes through AddHandler, which binds only when the target is a
 * UIElement and the new value is a non-null ICommand. It then subscribes one shared static
 * handler. The handlers read the command from the element when the event fires, so a new value
 * takes effect without rewiring. Commands receive an Event built from the sender (or the clicked
 * data item) and the event arguments.
 */
namespace Tekla.WPF.AttachedBehaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Provides attached properties that expose mouse events as command objects.
    /// </summary>
    public static class MouseEventCommands
    {
        /// <summary>
        /// Identifies the <c>PreviewMouseDownCommand</c> attached property.
        /// </summary>
        public static readonly DependencyProperty PreviewMouseDownCommandProperty =
            DependencyProperty.RegisterAttached(
                "PreviewMouseDownCommand",
                typeof(ICommand), typeof(MouseEventCommands),
                new PropertyMetadata(null, (d, e) => AddHandler<ICommand>(
                    d, e.NewValue, (element, command) =>
                    {
                        // Removing before adding keeps exactly one subscription per element
                        // however often the property is set, because the same static method is
                        // removed and then re-added.
                        element.PreviewMouseDown -= OnPreviewMouseDown;
                        element.PreviewMouseDown += OnPreviewMouseDown;
                    })));

        /// <summary>
        /// Identifies the <c>PreviewMouseMoveCommand</c> attached property.
        /// </summary>
        public static readonly DependencyProperty PreviewMouseMoveCommandProperty =
            DependencyProperty.RegisterAttached(
                "PreviewMouseMoveCommand",
                typeof(ICommand), typeof(MouseEventCommands),
                new PropertyMetadata(null, (d, e) => AddHandler<ICommand>(
                    d, e.NewValue, (element, command) =>
                    {
                        element.PreviewMouseMove -= OnPreviewMouseMove;
                        element.PreviewMouseMove += OnPreviewMouseMove;
                    })));

        /// <summary>
        /// Identifies the <c>PreviewMouseUpCommand</c> attached property.
        /// </summary>
        public static readonly DependencyProperty PreviewMouseUpCommandProperty =
            DependencyProperty.RegisterAttached(
                "PreviewMouseUpCommand",
                typeof(ICommand), typeof(MouseEventCommands),
                new PropertyMetadata(null, (d, e) => AddHandler<ICommand>(
                    d, e.NewValue, (element, command) =>
                    {
                        element.MouseUp -= OnMouseUp;
                        element.MouseUp += OnMouseUp;
                    })));

        /// <summary>
        /// Identifies the <c>MouseDoubleClickCommand</c> attached property.
        /// </summary>
        public static readonly DependencyProperty MouseDoubleClickCommandProperty =
            DependencyProperty.RegisterAttached(
                "MouseDoubleClickCommand",
                typeof(ICommand),
                typeof(MouseEventCommands),
                new PropertyMetadata(null, (d, e) => AddHandler<ICommand>(
                    d, e.NewValue, (element, command) =>
                    {
                        // Only Selector-derived controls get the double-click handler. On any
                        // other UIElement, setting this property subscribes nothing.
                        var selector = d as Selector;

                        // The handler is attached once and runs the command set at the time of
                        // the click.
                        if (command is object && selector is object)
                        {
                            selector.MouseDoubleClick -= OnMouseDoubleClick;
                            selector.MouseDoubleClick += OnMouseDoubleClick;
                        }
                    })));

        public static void SetPreviewMouseDownCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewMouseDownCommandProperty, value);
        }

        public static ICommand GetPreviewMouseDownCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewMouseDownCommandProperty);
        }

        public static void SetPreviewMouseMoveCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewMouseMoveCommandProperty, value);
        }

        public static ICommand GetPreviewMouseMoveCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewMouseMoveCommandProperty);
        }

        public static void SetPreviewMouseUpCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewMouseUpCommandProperty, value);
        }

        public static ICommand GetPreviewMouseUpCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewMouseUpCommandProperty);
        }

        public static void SetMouseDoubleClickCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(MouseDoubleClickCommandProperty, value);
        }

        public static ICommand GetMouseDoubleClickCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(MouseDoubleClickCommandProperty);
        }

        /// <summary>
        /// The bind delegate runs only when the object is a UIElement and the value is a TValue.
        /// Clearing a property to null therefore leaves existing subscriptions in place, and the
        /// handlers then find no command.
        /// </summary>
        private static void AddHandler<TValue>(DependencyObject dependencyObject, object value, System.Action<UIElement, TValue> bind)
        {
            if (dependencyObject is UIElement element && value is TValue newValue)
                bind(element, newValue);
        }

        private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
        {
            var element = (UIElement)sender;
            // The null-conditional call makes an element whose command was cleared ignore the
            // event.
            GetPreviewMouseDownCommand(element)?.Execute(new Event<MouseButtonEventArgs>(element, args));
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs args)
        {
            var element = (UIElement)sender;
            GetPreviewMouseMoveCommand(element)?.Execute(new Event<MouseEventArgs>(element, args));
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs args)
        {
            var element = (UIElement)sender;
            GetPreviewMouseUpCommand(element)?.Execute(new Event<MouseButtonEventArgs>(element, args));
        }

        /// <summary>
        /// Resolves a double click to the data item under the pointer. The original source is
        /// mapped to its item container, and the container is mapped to the item through the
        /// ItemContainerGenerator.
        /// </summary>
        private static void OnMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            var items = (sender as ItemsControl);
            var sourceDepObj = args.OriginalSource as DependencyObject;

            if (items is null || sourceDepObj is null) return;
            var container = ItemsControl.ContainerFromElement(sender as ItemsControl, args.OriginalSource as DependencyObject);
            // Clicks that land outside every item container, such as on empty space in the
            // control, find no container and return here.
            if (container is null || container == DependencyProperty.UnsetValue) return;
            var dataItem = items.ItemContainerGenerator.ItemFromContainer(container);
            // The command receives the data item, not the container or the control, as the first
            // value of the Event.
            if (dataItem is object) GetMouseDoubleClickCommand(items)?.Execute(new Event<MouseButtonEventArgs>(dataItem, args));
        }
    }
}
