/*
 * Extension helpers for WPF code. They defer work to an object's dispatcher, find ancestors,
 * ancestor data contexts and drag-and-drop endpoints, capture an element's on-screen pixels as a
 * GDI+ bitmap, and raise or subscribe to change notifications. Every tree walk climbs one step at
 * a time through GetParent. The Add...Handler methods return a token whose action calls the
 * matching Remove method. OnReset, OnItemAdded and OnItemRemoved wrap AddCollectionChangedHandler
 * with a filter on the change action.
 */
namespace Tekla.WPF
{
    using System;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Drawing;
    using System.Windows.Media.Media3D;
    using System.Drawing.Imaging;
    using System.Windows.Threading;
    using Point = System.Windows.Point;
    using PixelFormat = System.Drawing.Imaging.PixelFormat;

    public static class Extensions
    {
        /// <summary>
        /// With no dispatcher (a null object, or a null Dispatcher as on a frozen Freezable), the
        /// action runs at once on the calling thread. Otherwise BeginInvoke queues it and returns
        /// immediately. At the default Background priority it runs after pending layout and render
        /// work.
        /// </summary>
        public static void InvokeLater(this DispatcherObject dispatcherObject, Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            if (null == dispatcherObject || null == dispatcherObject.Dispatcher)
            {
                action();
            }
            else
            {
                dispatcherObject.Dispatcher.BeginInvoke(action, priority, new object[0]);
            }
        }

        /// <summary>
        /// The payload is looked up using TElement's type as the data format. The result is null
        /// when that format is absent or the stored object is not a TElement.
        /// </summary>
        public static TElement GetDragSource<TElement>(this DragEventArgs dragEventArgs) where TElement : DependencyObject
        {
            return dragEventArgs.Data.GetData(typeof(TElement)) as TElement;
        }

        /// <summary>
        /// OriginalSource is the deepest element hit, which may be a template part. The walk climbs
        /// from it to the nearest TElement, counting the source itself.
        /// </summary>
        public static TElement GetDropTarget<TElement>(this DragEventArgs dragEventArgs) where TElement : DependencyObject
        {
            return dragEventArgs.OriginalSource.FindParent<TElement>();
        }

        /// <summary>
        /// Only StackPanel and WrapPanel carry an orientation. Any other panel, or no panel at or
        /// above the element, gives Vertical.
        /// </summary>
        public static Orientation GetPanelOrientation(this DependencyObject element)
        {
            Panel panel = element.FindParent<Panel>();
            Orientation orientation = Orientation.Vertical;
            if (panel is StackPanel)
            {
                orientation = (panel as StackPanel).Orientation;
            }
            else if (panel is WrapPanel)
            {
                orientation = (panel as WrapPanel).Orientation;
            }
            return orientation;
        }

        /// <summary>
        /// The start object is tested before its parents, so it can be returned itself. A start
        /// that is not a DependencyObject, or a walk that reaches a root without a match, gives
        /// null.
        /// </summary>
        public static TElement FindParent<TElement>(this object element) where TElement : DependencyObject
        {
            DependencyObject output = element as DependencyObject;

            while (output != null)
            {
                if (output is TElement)
                {
                    return output as TElement;
                }
                else
                {
                    output = output.GetParent();
                }
            }
            return default(TElement);
        }

        /// <summary>
        /// Because DataContext is inherited, the start element often matches with a value set on an
        /// ancestor.
        /// </summary>
        public static TDataContext FindParentDataContext<TDataContext>(this object element) where TDataContext : class
        {
            DependencyObject output = element as DependencyObject;

            while (output != null)
            {
                var context = output.GetDataContext();
                if (context is TDataContext)
                {
                    return context as TDataContext;
                }
                else
                {
                    output = output.GetParent();
                }
            }
            return default(TDataContext);
        }

        /// <summary>
        /// Only TElement nodes have their DataContext checked. A TElement whose context has another
        /// type does not stop the walk.
        /// </summary>
        public static TDataContext FindParentDataContext<TElement, TDataContext>(this object element)
            where TElement : DependencyObject
            where TDataContext : class
        {
            DependencyObject output = element as DependencyObject;

            while (output != null)
            {
                if (output is TElement)
                {
                    var context = output.GetDataContext();
                    if (context is TDataContext)
                    {
                        return context as TDataContext;
                    }
                }

                output = output.GetParent();
            }
            return default(TDataContext);
        }

        /// <summary>
        /// Each node is checked in order. A match on elementType wins first, so rootElement itself
        /// can be returned. Next, a TextBox or ScrollBar ends the search with null, so a press
        /// inside one never yields a draggable ancestor.
        /// </summary>
        public static DependencyObject FindDraggableParent(this DependencyObject element, Type elementType, DependencyObject rootElement)
        {
            while (element != null)
            {
                if (elementType.IsAssignableFrom(element.GetType()))
                {
                    return element;
                }
                else if (element is TextBox || element is System.Windows.Controls.Primitives.ScrollBar)
                {
                    return null;
                }
                // If we get to the root without finding a valid visual, return null
                else if (element == rootElement)
                {
                    return null;
                }
                element = element.GetParent();
            }
            return null;
        }

        /// <summary>
        /// VisualTreeHelper.GetParent throws for anything that is not a Visual or Visual3D, so
        /// content elements such as a Run are climbed through the logical tree. The choice is made
        /// again at every step.
        /// </summary>
        public static DependencyObject GetParent(this DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
            {
                return VisualTreeHelper.GetParent(element);
            }
            else
            {
                return LogicalTreeHelper.GetParent(element);
            }
        }

        /// <summary>
        /// Only these two base classes define DataContext. Any other node reports null, which the
        /// walks treat as no match.
        /// </summary>
        public static object GetDataContext(this DependencyObject element)
        {
            if (element is FrameworkElement)
            {
                return (element as FrameworkElement).DataContext;
            }
            else if (element is FrameworkContentElement)
            {
                return (element as FrameworkContentElement).DataContext;
            }
            return null;
        }

        /// <summary>
        /// A Style that is in use is sealed and cannot take new setters. So a new Style based on
        /// the current one is passed to modifyStyle and then assigned. The control must already
        /// have an ItemContainerStyle.
        /// </summary>
        public static void ModifyItemContainerStyle(this ItemsControl control, Action<Style> modifyStyle)
        {
            var style = new Style(control.ItemContainerStyle.TargetType, control.ItemContainerStyle);
            modifyStyle(style);
            control.ItemContainerStyle = style;
        }

        /// <summary>
        /// Gives the ability of creating an image following 3/4 ratio for available space, eg:
        /// width: 200px, height: 266px
        /// We're calculating same space but with 3/4 ratio, eg:
        /// width: 200px, height: 150px
        /// 
        /// Then we create an image and put it as preview.
        /// For WPF only.
        /// </summary>
        /// <param name="element">Orignal UIElement</param>
        /// <param name="cropBitmap">Crop image to 3/4 ratio?</param>
        public static Bitmap ToBitmap(this UIElement element, bool cropBitmap = true)
        {
            try
            {
                // PointToScreen gives the top-left corner in device pixels and throws when the
                // element is not in a displayed window. Any exception here ends in the catch,
                // which returns null.
                var positionPoint = element.PointToScreen(new Point());
                var startX = positionPoint.X;
                var startY = positionPoint.Y;
                double width = element.RenderSize.Width;
                double height = element.RenderSize.Height;

                if (cropBitmap)
                {
                    // A zero size is replaced by 1 x 1, so the cropped bitmap is not created with
                    // a zero dimension.
                    if (height.Equals(0d) || width.Equals(0d))
                    {
                        width = 1;
                        height = 1;
                    }
                    else if (height / width < 0.7499)
                    {
                        // Add excess space to beginning and end so the image is shifted left by that amount
                        startX += (width / 2);
                        // Too wide: width 400, height 150 gives a ratio of 0.375. startX moves
                        // +200, width becomes 150 / 0.75 = 200, and startX moves back 100, giving
                        // a centered 200 x 150 area.
                        width = height / 0.75;
                        startX -= (width / 2);
                    }
                    else if (height / width > 0.7501)
                    {
                        // Add excess space to top and bottom so the image is shifted up by that amount
                        startY += (height / 2);
                        // Too tall: width 200, height 266 gives a ratio of 1.33. startY moves down
                        // 133, height becomes 150, and startY moves back 75, so the area starts 58
                        // units lower.
                        height = width * 0.75;
                        startY -= (height / 2);
                    }
                }

                // The screen distance from the main window's point (0,0) to its point (96,96) is
                // 96 times the display scale. So Width / 96 is the scale factor: 144 at 150% gives
                // 1.5.
                var dpiMultiplicatorOfScreen = new Rect(Application.Current.MainWindow.PointToScreen(new Point()), Application.Current.MainWindow.PointToScreen(new Point(96, 96)));

                // positionPoint is already in device pixels, so only the crop offsets and sizes
                // are scaled. At 1.5, a 200 x 150 area shifted 100 units right becomes 300 x 225
                // pixels, starting 150 pixels right.
                Rectangle imageRectangle = new Rectangle
                {
                    X = (int)(positionPoint.X + (startX - positionPoint.X) * dpiMultiplicatorOfScreen.Width / 96),
                    Y = (int)(positionPoint.Y + (startY - positionPoint.Y) * dpiMultiplicatorOfScreen.Height / 96),
                    Width = (int)(width * dpiMultiplicatorOfScreen.Width / 96),
                    Height = (int)(height * dpiMultiplicatorOfScreen.Height / 96)
                };

                // CopyFromScreen copies whatever is currently shown there, including any window
                // covering the element. The caller owns the returned Bitmap and should dispose it.
                Bitmap bitmap = new Bitmap(imageRectangle.Width, imageRectangle.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(imageRectangle.X, imageRectangle.Y, 0, 0, bitmap.Size,
                        CopyPixelOperation.SourceCopy);
                }
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reset arguments carry no items, so one shared instance serves every RaiseReset call.
        /// </summary>
        private static readonly NotifyCollectionChangedEventArgs ResetNotifyCollectionChangedEventArgs =
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        /// <summary>
        /// A null handler does nothing. An exception thrown by a handler is caught and discarded,
        /// so the code that changed the collection never sees it.
        /// </summary>
        public static void Raise(this NotifyCollectionChangedEventHandler eventHandler,
            object sender, NotifyCollectionChangedEventArgs e)
        {
            if (eventHandler != null)
            {
                try
                {
                    eventHandler(sender, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property named by a lambda such as <c>() => Count</c>;
        /// the object the property is read from is the sender.
        /// </summary>
        public static void Raise<T>(this PropertyChangedEventHandler eventHandler, System.Linq.Expressions.Expression<Func<T>> property)
        {
            // The lambda must read one member on a captured instance, such as () => Count written
            // inside that instance. Other shapes fail these casts with InvalidCastException before
            // the null check.
            var member = (System.Linq.Expressions.MemberExpression)property.Body;
            if (eventHandler != null)
            {
                eventHandler(((System.Linq.Expressions.ConstantExpression)member.Expression).Value, new PropertyChangedEventArgs(member.Member.Name));
            }
        }

        public static void RaiseReset(this NotifyCollectionChangedEventHandler eventHandler, object sender)
        {
            if (eventHandler != null)
            {
                try
                {
                    eventHandler(sender, ResetNotifyCollectionChangedEventArgs);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// An element without INotifyPropertyChanged gets no subscription, but a token is still
        /// returned. Its removal call then also does nothing.
        /// </summary>
        public static IDisposable AddPropertyChangedHandler(this object element, PropertyChangedEventHandler eventHandler)
        {
            Require.ArgumentNotNull(eventHandler, "eventHandler");

            if (element is INotifyPropertyChanged)
            {
                (element as INotifyPropertyChanged).PropertyChanged += eventHandler;
            }
            return new DisposableToken(() => RemovePropertyChangedHandler(element, eventHandler));
        }

        public static void RemovePropertyChangedHandler(this object element, PropertyChangedEventHandler eventHandler)
        {
            Require.ArgumentNotNull(eventHandler, "eventHandler");

            if (element is INotifyPropertyChanged)
            {
                (element as INotifyPropertyChanged).PropertyChanged -= eventHandler;
            }
        }

        public static IDisposable AddCollectionChangedHandler(this IEnumerable collection, NotifyCollectionChangedEventHandler eventHandler)
        {
            Require.ArgumentNotNull(eventHandler, "eventHandler");

            if (collection is INotifyCollectionChanged)
            {
                (collection as INotifyCollectionChanged).CollectionChanged += eventHandler;
            }
            return new DisposableToken(() => RemoveCollectionChangedHandler(collection, eventHandler));
        }

        public static void RemoveCollectionChangedHandler(this IEnumerable collection, NotifyCollectionChangedEventHandler eventHandler)
        {
            Require.ArgumentNotNull(eventHandler, "eventHandler");

            if (collection is INotifyCollectionChanged)
            {
                (collection as INotifyCollectionChanged).CollectionChanged -= eventHandler;
            }
        }

        /// <summary>
        /// Only the wrapper lambda is subscribed, so the returned token is the only way to detach
        /// it.
        /// </summary>
        public static IDisposable OnReset(this IEnumerable collection, Action collectionReset)
        {
            Require.ArgumentNotNull(collectionReset, "collectionReset");
            return collection.AddCollectionChangedHandler((s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        collectionReset();
                        break;
                }
            });
        }

        /// <summary>
        /// Replace counts as adding its new items, and in OnItemRemoved as removing its old ones.
        /// Move and Reset are ignored, so items present after a Reset are not reported.
        /// </summary>
        public static IDisposable OnItemAdded(this IEnumerable collection, Action<object> itemAdded)
        {
            Require.ArgumentNotNull(itemAdded, "itemAdded");
            return collection.AddCollectionChangedHandler((s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var item in e.NewItems)
                        {
                            itemAdded(item);
                        }
                        break;
                }
            });
        }

        public static IDisposable OnItemAdded<T>(this System.Collections.Generic.IEnumerable<T> collection, Action<T> itemAdded)
        {
            Require.ArgumentNotNull(itemAdded, "itemAdded");
            return collection.AddCollectionChangedHandler((s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Replace:
                        // foreach casts each NewItems entry to T, so an entry of another type
                        // throws InvalidCastException.
                        foreach (T item in e.NewItems)
                        {
                            itemAdded(item);
                        }
                        break;
                }
            });
        }

        /// <summary>
        /// A Reset, such as ObservableCollection.Clear raises, gives no per-item removals.
        /// </summary>
        public static IDisposable OnItemRemoved(this IEnumerable collection, Action<object> itemRemoved)
        {
            Require.ArgumentNotNull(itemRemoved, "itemRemoved");
            return collection.AddCollectionChangedHandler((s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var item in e.OldItems)
                        {
                            itemRemoved(item);
                        }
                        break;
                }
            });
        }

        public static IDisposable OnItemRemoved<T>(this System.Collections.Generic.IEnumerable<T> collection, Action<T> itemRemoved)
        {
            Require.ArgumentNotNull(itemRemoved, "itemRemoved");
            return collection.AddCollectionChangedHandler((s, e) =>
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        foreach (T item in e.OldItems)
                        {
                            itemRemoved(item);
                        }
                        break;
                }
            });
        }
    }
}
