/*
 * A popup that keeps ItemsPopup behaviour but takes its look from a default style keyed by its own
 * type.
 */
namespace Tekla.Reviewer.UserInterface.DynamicClippingPlane
{
    using System.Windows;

    public class ClippingPlanePopup : ItemsPopup
    {
        static ClippingPlanePopup()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ClippingPlanePopup), new FrameworkPropertyMetadata(typeof(ClippingPlanePopup)));
        }
    }
}
