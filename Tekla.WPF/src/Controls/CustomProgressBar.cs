/*
 * Keys this ProgressBar's default style to its own type, so a theme can style it apart from
 * ProgressBar.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tekla.WPF.Controls
{
    internal class CustomProgressBar : ProgressBar
    {
        static CustomProgressBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata( typeof ( CustomProgressBar ), new FrameworkPropertyMetadata( typeof ( CustomProgressBar ) ) );
        }
    }
}
