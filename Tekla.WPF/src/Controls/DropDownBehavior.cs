/*
 * An attached property that turns a ButtonBase into an opener for a popup showing any content.
 * Setting DropDown to a non-null value creates a behavior object that owns a Popup placed below
 * the button and hooks the button's Click. The button's IsChecked mirrors the popup's IsOpen, and
 * the button ignores hit tests while the popup is open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Tekla.WPF.Converters;

namespace Tekla.WPF.Controls
{
    public class DropDownBehavior
    {
        public static readonly DependencyProperty DropDownProperty = DependencyProperty.RegisterAttached(
            "DropDown",
            typeof(object),
            typeof(DropDownBehavior),
            new UIPropertyMetadata(null, DropDownPropertyChanged));

        public static object GetDropDown(DependencyObject obj)
        {
            return obj.GetValue(DropDownProperty);
        }

        public static void SetDropDown(DependencyObject obj, object value)
        {
            obj.SetValue(DropDownProperty, value);
        }

        /// <summary>
        /// Only a ButtonBase with a non-null value gets a behavior. Clearing the value to null
        /// leaves the existing popup in place, and OnClick then stops opening it.
        /// </summary>
        public static void DropDownPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            object newValue = e.NewValue;
            var buttonBase = o as ButtonBase;
            if (buttonBase != null && newValue != null)
            {
                var behavior = new DropDownBehavior(buttonBase, newValue);
                buttonBase.Click -= behavior.OnClick;
                buttonBase.Click += behavior.OnClick;
            }
        }
        private readonly Popup _popup;
        private DropDownBehavior(FrameworkElement element, object dropDown)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (dropDown == null)
            {
                throw new ArgumentNullException("dropDown");
            }
            // StaysOpen = false closes the popup on a click outside it. DataContext is bound to
            // the button's DataContext, so later changes to it reach the popup.
            _popup = new Popup
            {
                Placement = PlacementMode.Bottom,
                PlacementTarget = element,
                AllowsTransparency = true,
                Child = new ContentPresenter
                {
                    Content = dropDown
                },
                StaysOpen = false
            };
            _popup.SetBinding(FrameworkElement.DataContextProperty, new Binding("DataContext")
            {
                Source = element
            });
            Binding popupBinding = new Binding("IsOpen")
            {
                Source = _popup
            };
            // The button is not hit-testable while the popup is open, so a click on it only closes
            // the popup through StaysOpen = false instead of opening it again at once.
            Binding hitTestBinding = new Binding("IsOpen")
            {
                Source = _popup,
                Converter = new InvertBooleanConverter()
            };
            // On a ToggleButton this shows the popup state, so the button looks pressed while the
            // popup is open.
            element.SetBinding(ToggleButton.IsCheckedProperty, popupBinding);
            element.SetBinding(UIElement.IsHitTestVisibleProperty, hitTestBinding);
        }
        private void OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as ButtonBase;
            if (button != null)
            {
                // Reads the current attached value, so the popup opens only while DropDown is
                // still set; handling the click stops it from bubbling further.
                object dropDown = GetDropDown(button);
                if (dropDown != null)
                {
                    _popup.IsOpen = true;
                    e.Handled = true;
                }
            }
        }
    }
}
