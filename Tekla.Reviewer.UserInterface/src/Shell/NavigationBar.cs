/*
 * Exported through MEF as a control with no logic of its own. Its static constructor sets the
 * default style key to its own type, so the theme's style and template define everything it shows.
 */
namespace Tekla.Reviewer.UserInterface.Shell
{
    using System.Diagnostics.CodeAnalysis;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Shell;
    using Tekla.WPF;
    using ViewModel.Shell;
    using WPF;

    [Export(typeof(NavigationBar))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Do not have f2 right now to fix the issues.")]
    internal class NavigationBar : Control
    {
        static NavigationBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(NavigationBar),
                new FrameworkPropertyMetadata(typeof(NavigationBar)));
        }
    }
}
