namespace Tekla.Reviewer.UserInterface.ColorManagement
{
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Opens a <see cref="ColorPicker"/> below an element; the picker closes it when a colour is clicked.
    /// </summary>
    internal static class ColorPickerPopup
    {
        public static Popup ShowPopup(FrameworkElement targetElement, object dataContext)
        {
            var popup = new Popup
            {
                DataContext = dataContext,
                Child = new ColorPicker(),
                PlacementTarget = targetElement,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                AllowsTransparency = true
            };
            popup.IsOpen = true;
            return popup;
        }
    }
}
