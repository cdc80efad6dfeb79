/*
 * Attached properties that let XAML start a drag from a UIElement and route its drag-and-drop
 * events to ICommands. DragItemType hooks touch and mouse events. A press records the point and
 * the draggable ancestor of the given type under it. A move past a threshold hands that item to
 * DoDragDrop, which shows an optional adorner built from DragItemDataTemplate or
 * DragItemDataTemplateSelector and sets IsItemDragged while the system drag runs. Each command
 * property subscribes one shared static handler, and Execute reads the command from the element
 * when the event fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Tekla.WPF.Controls;

namespace Tekla.WPF.AttachedBehaviors
{
    public static class DragDropEventCommands
    {
        /// <summary>
        /// The callback gets the element and the Type to drag. Its closure holds touchedItem and
        /// touchedPoint, shared by all four handlers below, so touch and mouse presses overwrite
        /// the same state. A non-null touchedItem means a press is armed and a drag may still
        /// start.
        /// </summary>
        public static readonly DependencyProperty DragItemTypeProperty =
            AttachedProperty.Register<UIElement, Type>("DragItemType", typeof(DragDropEventCommands), null, action: (element, type) =>
            {
                DependencyObject? touchedItem = null;
                var touchedPoint = new Point();

                element.TouchDown += (_, e) =>
                {
                    touchedPoint = e.GetTouchPoint(element).Position;
                    // The press origin is kept in element coordinates so later move points can be
                    // subtracted from it. touchedItem becomes whatever FindDraggableParent returns
                    // for the touched visual, type and element; if that is null, later moves do
                    // nothing.
                    touchedItem = (e.OriginalSource as DependencyObject).FindDraggableParent(type, element);
                };

                element.TouchMove += (_, e) =>
                {
                    // touchedItem is cleared once a drag starts or is abandoned, so later moves of
                    // the same touch are ignored until a new press.
                    if (touchedItem is not null && e.OriginalSource is DependencyObject)
                    {
                        var point = e.GetTouchPoint(element).Position;
                        var dragging = point - touchedPoint;
                        var draggingX = Math.Abs(dragging.X);
                        var draggingY = Math.Abs(dragging.Y);

                        // By default the smaller absolute movement counts as the cancelling
                        // distance and the larger as the starting distance, so the gesture follows
                        // whichever axis moved most. For example, dx 20 and dy 5 give horizDrag 5
                        // and vertDrag 20.
                        var horizDrag = Math.Min(draggingX, draggingY);
                        var vertDrag = Math.Max(draggingX, draggingY);
                        // The nearest ScrollViewer above the pressed item decides which axis
                        // counts for what.
                        var scrollViewer = ((DependencyObject?)touchedItem).FindParent<ScrollViewer>();

                        if (scrollViewer is not null)
                        {
                            // With a visible vertical scroll bar the axes are fixed instead.
                            // Vertical movement goes into horizDrag, which can cancel the press,
                            // and horizontal movement goes into vertDrag, which starts the drag.
                            // The horizontal-bar branch does the opposite. The vertical check
                            // comes first, so when both bars are visible the vertical rule
                            // applies.
                            if (scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                            {
                                horizDrag = draggingY;

                                vertDrag = draggingX;
                            }
                            else if (scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                            {
                                horizDrag = draggingX;
                                vertDrag = draggingY;
                            }
                        }

                        // Movement of 30 or more in horizDrag abandons the press. Below that, more
                        // than 15 in vertDrag starts the drag; otherwise the press stays armed for
                        // the next move. With a vertical scroll bar, dx 20 and dy 5 start a drag,
                        // while dx 10 and dy 40 abandon it.
                        if (horizDrag < 30)
                        {
                            if (vertDrag > 15)
                            {
                                // touchedItem is cleared before DoDragDrop, which does not return
                                // until the drag ends, so move events during or after the drag
                                // cannot start a second drag for the same press.
                                var item = touchedItem;
                                touchedItem = null;
                                DoDragDrop(element, point, item, type, e.OriginalSource);
                            }
                        }
                        else
                        {
                            touchedItem = null;
                        }
                    }
                };
                element.PreviewMouseDown += (_, e) =>
                {
                    // Mouse presses arm the same shared state as touch. Any button arms it, but
                    // only the left button is checked when moving.
                    touchedItem = (e.OriginalSource as DependencyObject).FindDraggableParent(type, element);
                    touchedPoint = e.GetPosition(element);
                };
                element.PreviewMouseUp += (_, e) =>
                {
                    // Releasing any mouse button disarms the press, so a later move without a new
                    // press never starts a drag.
                    touchedItem = null;
                    touchedPoint = new Point();
                };

                element.PreviewMouseMove += (_, e) =>
                {
                    // Unlike touch, the mouse path uses the system minimum drag distances and has
                    // no scroll-axis rule or cancel threshold.
                    if (touchedItem is not null && e.OriginalSource is DependencyObject && e.LeftButton == MouseButtonState.Pressed)
                    {
                        var point = e.GetPosition(element);

                        if (ShouldStartDragging(point, touchedPoint))
                        {
                            var item = touchedItem;
                            touchedItem = null;
                            DoDragDrop(element, point, item, type, e.OriginalSource);
                        }
                    }
                };
            });

        /// <summary>
        /// DoDragDrop sets this on the drag's element to true just before DragDrop.DoDragDrop and
        /// back to false in its finally block.
        /// </summary>
        public static readonly DependencyProperty IsItemDraggedProperty =
            AttachedProperty.Register<DependencyObject, bool>("IsItemDragged", typeof(DragDropEventCommands));

        /// <summary>
        /// Template for the drag adorner, read from the element that owns DragItemType.
        /// </summary>
        public static readonly DependencyProperty DragItemDataTemplateProperty =
            AttachedProperty.Register<DependencyObject, DataTemplate>("DragItemDataTemplate", typeof(DragDropEventCommands));

        /// <summary>
        /// When set, this is asked first for each drag, and its non-null result replaces
        /// DragItemDataTemplate.
        /// </summary>
        public static readonly DependencyProperty DragItemDataTemplateSelectorProperty =
            AttachedProperty.Register<DependencyObject, DataTemplateSelector>("DragItemDataTemplateSelector", typeof(DragDropEventCommands));

        public static bool GetIsItemDragged(DependencyObject source)
        {
            return (bool)source.GetValue(IsItemDraggedProperty);
        }

        public static void SetIsItemDragged(DependencyObject source, bool value)
        {
            source.SetValue(IsItemDraggedProperty, value);
        }

        public static Type GetDragItemType(DependencyObject source)
        {
            return (Type)source.GetValue(DragItemTypeProperty);
        }

        public static void SetDragItemDataTemplate(DependencyObject source, DataTemplate value)
        {
            source.SetValue(DragItemDataTemplateProperty, value);
        }

        public static DataTemplate GetDragItemDataTemplate(DependencyObject source)
        {
            return (DataTemplate)source.GetValue(DragItemDataTemplateProperty);
        }

        public static void SetDragItemDataTemplateSelector(DependencyObject source, DataTemplateSelector value)
        {
            source.SetValue(DragItemDataTemplateSelectorProperty, value);
        }

        public static DataTemplateSelector GetDragItemDataTemplateSelector(DependencyObject source)
        {
            return (DataTemplateSelector)source.GetValue(DragItemDataTemplateSelectorProperty);
        }

        public static void SetDragItemType(DependencyObject source, Type value)
        {
            source.SetValue(DragItemTypeProperty, value);
        }

        public static readonly DependencyProperty PreviewDragEnterCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("PreviewDragEnterCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                // Removing before adding keeps exactly one subscription of the shared static
                // handler, however often this callback runs.
                element.PreviewDragEnter -= OnPreviewDragEnter;
                element.PreviewDragEnter += OnPreviewDragEnter;
            });

        public static ICommand GetPreviewDragEnterCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewDragEnterCommandProperty);
        }

        public static void SetPreviewDragEnterCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewDragEnterCommandProperty, value);
        }

        public static readonly DependencyProperty PreviewDragOverCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("PreviewDragOverCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.PreviewDragOver -= OnPreviewDragOver;
                element.PreviewDragOver += OnPreviewDragOver;
            });

        public static ICommand GetPreviewDragOverCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewDragOverCommandProperty);
        }

        public static void SetPreviewDragOverCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewDragOverCommandProperty, value);
        }

        public static readonly DependencyProperty PreviewDragLeaveCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("PreviewDragLeaveCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.PreviewDragLeave -= OnPreviewDragLeave;
                element.PreviewDragLeave += OnPreviewDragLeave;
            });

        public static ICommand GetPreviewDragLeaveCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewDragLeaveCommandProperty);
        }

        public static void SetPreviewDragLeaveCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewDragLeaveCommandProperty, value);
        }


        public static readonly DependencyProperty PreviewDropCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("PreviewDropCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.PreviewDrop -= OnPreviewDrop;
                element.PreviewDrop += OnPreviewDrop;
            });

        public static ICommand GetPreviewDropCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(PreviewDropCommandProperty);
        }

        public static void SetPreviewDropCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(PreviewDropCommandProperty, value);
        }

        /// <summary>
        /// The bubbling drag events use the same remove-then-add pattern as the preview events
        /// above.
        /// </summary>
        public static readonly DependencyProperty DragEnterCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("DragEnterCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.DragEnter -= OnDragEnter;
                element.DragEnter += OnDragEnter;
            });

        public static ICommand GetDragEnterCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(DragEnterCommandProperty);
        }

        public static void SetDragEnterCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(DragEnterCommandProperty, value);
        }

        public static readonly DependencyProperty DragOverCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("DragOverCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.DragOver -= OnDragOver;
                element.DragOver += OnDragOver;
            });

        public static ICommand GetDragOverCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(DragOverCommandProperty);
        }

        public static void SetDragOverCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(DragOverCommandProperty, value);
        }

        public static readonly DependencyProperty DragLeaveCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("DragLeaveCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.DragLeave -= OnDragLeave;
                element.DragLeave += OnDragLeave;
            });

        public static ICommand GetDragLeaveCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(DragLeaveCommandProperty);
        }

        public static void SetDragLeaveCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(DragLeaveCommandProperty, value);
        }

        public static readonly DependencyProperty DropCommandProperty =
            AttachedProperty.Register<UIElement, ICommand>("DropCommand", typeof(DragDropEventCommands), null, action: (element, command) =>
            {
                element.Drop -= OnDrop;
                element.Drop += OnDrop;
            });

        public static ICommand GetDropCommand(DependencyObject source)
        {
            return (ICommand)source.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(DependencyObject source, ICommand value)
        {
            source.SetValue(DropCommandProperty, value);
        }

        /// <summary>
        /// Returns true when either axis reaches its system minimum drag distance. The two tests
        /// are independent, so a purely horizontal move is enough.
        /// </summary>
        private static bool ShouldStartDragging(Point currentPoint, Point previousPoint)
        {
            var dragging = currentPoint - previousPoint;

            return Math.Abs(dragging.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(dragging.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// Runs one drag for draggedItem, which goes into the DataObject keyed by draggedItemType,
        /// so a drop target can ask the data for that type. The drag is started from
        /// originalSource, the visual that received the input, rather than from element.
        /// </summary>
        private static void DoDragDrop(this UIElement element, Point startPosition, DependencyObject draggedItem,
                                       Type draggedItemType, object originalSource)
        {
            var window = element.FindParent<Window>();

            DraggedAdorner? draggedAdorner = null;
            DragEventHandler? previewDragHandler = null;

            try
            {
                // The adorner is optional. It needs a Window ancestor, a template and an adorner
                // layer for element; without any of them the drag still runs with no preview.
                if (window is not null)
                {
                    // The template choice and the adorner both use the dragged item's data
                    // context, not the item itself.
                    var dataContext = draggedItem.GetDataContext();

                    var dataTemplate = GetDragItemDataTemplate(element);
                    var dataTemplateSelector = GetDragItemDataTemplateSelector(element);

                    // A null result from the selector falls back to DragItemDataTemplate.
                    if (dataTemplateSelector is not null)
                    {
                        var result = dataTemplateSelector.SelectTemplate(dataContext, element);

                        if (result is not null)
                        {
                            dataTemplate = result;
                        }
                    }

                    var layer = AdornerLayer.GetAdornerLayer(element);


                    if (dataTemplate is not null && layer is not null)
                    {
                        draggedAdorner = new DraggedAdorner(dataContext!, dataTemplate, layer, element);
                        // Positions are in element coordinates, so the adorner starts where the
                        // drag threshold was crossed.
                        draggedAdorner.SetPosition(startPosition.X, startPosition.Y);

                        previewDragHandler = (dragEventSource, dragEventArgs) =>
                        {
                            var point = dragEventArgs.GetPosition(element);
                            draggedAdorner.SetPosition(point.X, point.Y);
                        };


                        // Subscribing on the window lets the adorner follow the pointer over the
                        // whole window, not only over element.
                        window.PreviewDragOver += previewDragHandler;
                    }
                }

                SetIsItemDragged(element, true);
                DragDrop.DoDragDrop(originalSource as DependencyObject, new DataObject(draggedItemType, draggedItem),
                    DragDropEffects.All);
            }
            finally
            {
                // The finally block undoes each step even when the drag throws: the flag is reset,
                // the window handler is removed, and the adorner is disposed.
                SetIsItemDragged(element, false);

                if (window is not null && previewDragHandler is not null)
                {
                    window.PreviewDragOver -= previewDragHandler;
                }

                if (draggedAdorner is not null)
                {
                    draggedAdorner.Dispose();
                    draggedAdorner = null;
                }
            }
        }

        // Each handler is attached once and runs the command set at the time of the event.
        private static void OnPreviewDragEnter(object sender, DragEventArgs args) => Execute(PreviewDragEnterCommandProperty, sender, args);
        private static void OnPreviewDragOver(object sender, DragEventArgs args) => Execute(PreviewDragOverCommandProperty, sender, args);
        private static void OnPreviewDragLeave(object sender, DragEventArgs args) => Execute(PreviewDragLeaveCommandProperty, sender, args);
        private static void OnPreviewDrop(object sender, DragEventArgs args) => Execute(PreviewDropCommandProperty, sender, args);
        private static void OnDragEnter(object sender, DragEventArgs args) => Execute(DragEnterCommandProperty, sender, args);
        private static void OnDragOver(object sender, DragEventArgs args) => Execute(DragOverCommandProperty, sender, args);
        private static void OnDragLeave(object sender, DragEventArgs args) => Execute(DragLeaveCommandProperty, sender, args);
        private static void OnDrop(object sender, DragEventArgs args) => Execute(DropCommandProperty, sender, args);

        /// <summary>
        /// A command that is not set makes the event a no-op. sender is the UIElement whose event
        /// was subscribed, and the command receives sender and args wrapped together in an Event.
        /// </summary>
        private static void Execute(DependencyProperty property, object sender, DragEventArgs args)
        {
            ((ICommand)((UIElement)sender).GetValue(property))?.Execute(new Event<DragEventArgs>(sender, args));
        }
    }
}
