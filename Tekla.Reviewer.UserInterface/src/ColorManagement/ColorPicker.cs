/*
 * Closes its host Popup when any button inside it is clicked, and drops the inherited DataContext
 * while hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tekla.Reviewer.ViewModel.ColorManagement;

namespace Tekla.Reviewer.UserInterface.ColorManagement
{
    /// <summary>Displays a list of colors and lets the user to select one by pressing on it.</summary>
    internal class ColorPicker : Control
    {
        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public ColorPicker()
        {
            // Registering for ButtonBase.ClickEvent on the control catches the routed Click
            // bubbling up from every button in its template.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            IsVisibleChanged += (s, e) =>
                                {
                                    // While hidden, a local null DataContext overrides the
                                    // inherited one. When the control is shown again, ClearValue
                                    // removes that local value so inheritance resumes.
                                    if (e.NewValue.Equals(false))
                                    {
                                        DataContext = null;
                                    }
                                    else
                                    {
                                        ClearValue(DataContextProperty);
                                    }
                                };
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            Popup parent = Parent as Popup;
            if (parent != null)
            {
                parent.IsOpen = false;
            }
        }
    }
}
