/*
 * Shows a PropertiesPopup at the mouse when the right button is released over a ListView whose
 * HasPropertiesPopup is true. The handler gathers the selected items, or the current item when
 * nothing is selected, into a set. That set becomes the popup's DataContext. The popup is placed
 * horizontally centred on the mouse position over the clicked element.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Tekla.WPF;


namespace Tekla.Reviewer.UserInterface.AttachedBehaviour
{
	public class ShowPopupBehaviour
	{
		public static readonly DependencyProperty HasPropertiesPopupProperty =
            DependencyProperty.RegisterAttached("HasPropertiesPopup", typeof(bool), typeof(ShowPopupBehaviour), new FrameworkPropertyMetadata(false, OnHasPropertiesPopupChanged));
        
        public static bool GetHasPropertiesPopup(DependencyObject d)
        {
            return (bool)d.GetValue(HasPropertiesPopupProperty);
        }
        public static void SetHasPropertiesPopup(DependencyObject d, bool value)
        {
            d.SetValue(HasPropertiesPopupProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice adds no
        /// second handler. Because the handler is one static method, setting false removes exactly
        /// the one that was added.
        /// </summary>
        private static void OnHasPropertiesPopupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                element.MouseRightButtonUp += ShowPopupPrivate;
            }
            else
            {
                element.MouseRightButtonUp -= ShowPopupPrivate;
            }
        }

        private static void ShowPopupPrivate(object sender, MouseButtonEventArgs eventArgs)
        {
            // Other elements can raise the event, but only a ListView sender shows a popup.
            var listView = sender as ListView;
            var element = eventArgs.OriginalSource as FrameworkElement;
            // When the original source is not a FrameworkElement, the nearest FrameworkElement
            // found by FindParent becomes the placement target instead.
            if(element == null && eventArgs.OriginalSource != null)
            {
                element = eventArgs.OriginalSource.FindParent<FrameworkElement>();
            }

            if (listView != null)
            {
                IEnumerable<object> convertedSelectedItems = listView.SelectedItems.OfType<object>();
                ShowPopupWithItems(listView, element, () => convertedSelectedItems);
            }
        }

        private static void ShowPopupWithItems<T>(T element, FrameworkElement targetElement, System.Func<IEnumerable<object>> selectedItems) where T : FrameworkElement
        {
            object target = null;
            var listView = element as ListView;
            if (listView != null)
            {
                // For a ListView, target is always this set, possibly empty. The DataContext
                // fallback below therefore applies only when element is not a ListView.
                var data = new HashSet<object>(); 

                if (selectedItems().Count() > 0)
                {
                    foreach (object item in selectedItems())
                    {
                        data.Add(item);
                    }
                }
                else if (listView != null && listView.Items.CurrentItem != null)
                {
                    data.Add(listView.Items.CurrentItem);
                }
                target = data;
            }

            // No popup is shown when no placement element could be found.
            if(targetElement != null)
            {
                if(target == null)
                {
                    target = targetElement.DataContext;
                }
                ShowPopup(element, targetElement, target);
            }
        }

        private static void ShowPopup(FrameworkElement element, FrameworkElement targetElement, object targetObject)
        {
            var popup = new PropertiesPopup();
            if (targetObject != null)
            {
                popup.Placement = PlacementMode.Custom;
                popup.PlacementTarget = targetElement;
                // Places the popup at the mouse position relative to targetElement, shifted left
                // by half the popup width. For example, a mouse at (100, 40) with popup width 200
                // gives (0, 40), before the supplied offset is added.
                popup.CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
                                                      {
                                                          var p = Mouse.GetPosition(targetElement);
                                                          var pos = new Point(p.X, Mouse.GetPosition(targetElement).Y);
                                                          pos.Offset(-popupSize.Width / 2, 0);
                                                          pos.Offset(offset.X, offset.Y);
                                                          var cp = new CustomPopupPlacement(pos, PopupPrimaryAxis.None);
                                                          return new[] { cp };
                                                      };
                popup.DataContext = targetObject;
                popup.Show(0);
            }
        }
	}
}
