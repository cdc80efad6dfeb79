/*
 * Tracks whether a FrameworkElement is currently loaded, through two attached bool properties.
 * Setting HasTemplateLoaded to true on an element subscribes to its Loaded and Unloaded events,
 * and setting it to false unsubscribes. Those handlers then write true or false into
 * IsTemplateLoaded on the same element, so styles or bindings can react to it.
 */
using System.Windows;

namespace Tekla.Reviewer.UserInterface.AttachedBehaviour
{
    public class IsTemplateLoadedPropertyBehaviour
    {
        /// <summary>
        /// Defaults to false and the callback runs only when the value changes, so setting true
        /// twice does not subscribe twice.
        /// </summary>
        public static readonly DependencyProperty HasTemplateLoadedProperty = DependencyProperty.RegisterAttached("HasTemplateLoaded", typeof(bool), typeof(IsTemplateLoadedPropertyBehaviour), new FrameworkPropertyMetadata(false, OnIsTemplateLoadedChanged));

        public static bool GetHasTemplateLoaded(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(HasTemplateLoadedProperty);
        }

        public static void SetHasTemplateLoaded(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(HasTemplateLoadedProperty, value);
        }

        private static void OnIsTemplateLoadedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var updater = dependencyObject as FrameworkElement;
            // Elements that are not FrameworkElements have no Loaded or Unloaded events and are
            // ignored.
            if (updater == null || !(e.NewValue is bool)) return;
            var value = (bool) e.NewValue;
            if (value)
            {
                updater.Loaded += OnLoaded;
                updater.Unloaded += OnUnloaded;
            }
            else
            {
                updater.Loaded -= OnLoaded;
                updater.Unloaded -= OnUnloaded;
            }
        }

        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Reacts only when the element the handler is attached to raised the event itself.
            if (!ReferenceEquals(sender, e.OriginalSource)) return;
            SetIsTemplateLoaded(e.OriginalSource as FrameworkElement, false);
        }

        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!ReferenceEquals(sender, e.OriginalSource)) return;
            SetIsTemplateLoaded(e.OriginalSource as FrameworkElement, true);
        }

        /// <summary>
        /// Written by the Loaded and Unloaded handlers, and false until the first Loaded event
        /// arrives.
        /// </summary>
        public static readonly DependencyProperty IsTemplateLoadedProperty = DependencyProperty.RegisterAttached("IsTemplateLoaded", typeof(bool), typeof(IsTemplateLoadedPropertyBehaviour), new UIPropertyMetadata(false));

        public static bool GetIsTemplateLoaded(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsTemplateLoadedProperty);
        }

        public static void SetIsTemplateLoaded(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTemplateLoadedProperty, value);
        }

    }
}
