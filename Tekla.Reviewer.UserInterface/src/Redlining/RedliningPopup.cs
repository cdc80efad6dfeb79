/*
 * A popup for redlines that keeps ItemsPopup behaviour and takes its look from a default style
 * keyed by this type.
 */
namespace Tekla.Reviewer.UserInterface.Redlining
{
    using System.Windows;

    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Redlining;

    public class RedliningPopup : ItemsPopup
    {
        static RedliningPopup()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RedliningPopup), new FrameworkPropertyMetadata(typeof(RedliningPopup)));
        }
    }
}
