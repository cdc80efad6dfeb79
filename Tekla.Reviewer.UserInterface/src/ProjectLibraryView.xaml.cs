/*
 * Exported through MEF as a control with no logic of its own. Its static constructor points the
 * default style key at its own type, so a theme style supplies its whole look.
 */
namespace Tekla.Reviewer.UserInterface
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    [Export(typeof(ProjectLibraryView))]
    internal class ProjectLibraryView : Control
    {
        static ProjectLibraryView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ProjectLibraryView),
                new FrameworkPropertyMetadata(typeof(ProjectLibraryView)));
        }
    }
}
