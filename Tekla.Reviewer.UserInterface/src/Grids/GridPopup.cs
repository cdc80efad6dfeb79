/*
 * Items popup for grids that takes its own default style and template, keyed by its type.
 */
using System.Windows;

namespace Tekla.Reviewer.UserInterface.Grids
{
    public class GridPopup : ItemsPopup
    {
        static GridPopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridPopup), new FrameworkPropertyMetadata(typeof(GridPopup)));
        }
    }
}
