/*
 * Contract for three settable flags: selected, highlighted and visible.
 */
namespace Tekla.Reviewer.ViewModel
{
    public interface IViewItemStates
    {
        bool IsSelected { get; set; }
        bool IsHighlighted { get; set; }
        bool IsVisible { get; set; }
    }
}
