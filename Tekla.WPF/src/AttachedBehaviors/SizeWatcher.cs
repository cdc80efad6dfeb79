/*
 * Copies a FrameworkElement's ActualWidth and ActualHeight into the WatchedWidth and WatchedHeight
 * attached properties each time its size changes, while Watch is true. Turning Watch on subscribes
 * OnSizeChanged and turning it off unsubscribes it. Both values stay at their 0.0 default until
 * the first size change after subscription.
 */
namespace Tekla.WPF.AttachedBehaviors
{
    using System.Windows;

    public class SizeWatcher
    {
        public static readonly DependencyProperty WatchProperty = AttachedProperty.Register<FrameworkElement, bool>
        (
            "Watch",
            typeof(SizeWatcher),
            false,
            (element, value) =>
            {
                // The callback runs only when the value actually changes, so setting true twice in
                // a row never subscribes twice.
                if (value)
                    element.SizeChanged += OnSizeChanged;
                else
                    element.SizeChanged -= OnSizeChanged;
            }
        );

        /// <summary>
        /// These are ordinary settable attached properties, unlike the read-only ActualWidth, so
        /// bindings and other code can read the copied size from them.
        /// </summary>
        public static readonly DependencyProperty WatchedWidthProperty = DependencyProperty.RegisterAttached("WatchedWidth", typeof(double), typeof(SizeWatcher), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty WatchedHeightProperty = DependencyProperty.RegisterAttached("WatchedHeight", typeof(double), typeof(SizeWatcher), new UIPropertyMetadata(0.0));

        public static bool GetWatch(FrameworkElement frameworkElement)
        {
            return (bool)frameworkElement.GetValue(WatchProperty);
        }

        public static void SetWatch(FrameworkElement frameworkElement, bool value)
        {
            frameworkElement.SetValue(WatchProperty, value);
        }

        public static double GetWatchedWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(WatchedWidthProperty);
        }

        public static void SetWatchedWidth(DependencyObject obj, double value)
        {
            obj.SetValue(WatchedWidthProperty, value);
        }

        public static double GetWatchedHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(WatchedHeightProperty);
        }

        public static void SetWatchedHeight(DependencyObject obj, double value)
        {
            obj.SetValue(WatchedHeightProperty, value);
        }

        public static void OnSizeChanged(object sender, RoutedEventArgs e)
        {
            if (!ReferenceEquals(sender, e.OriginalSource))
                return; // Ignore double processing when an inner visual element invokes the event because these events are routed.
            if (!(e.OriginalSource is FrameworkElement element))
                return;
            // The values are written on the element that raised the event. For example, a resize
            // to 200 by 50 stores 200.0 and 50.0.
            SetWatchedWidth(element, element.ActualWidth);
            SetWatchedHeight(element, element.ActualHeight);
        }
    }
}
