/*
 * A WPF window whose exported instance handles the "ActivateSlideShowSettingsDialog" command by
 * opening a new modal copy of itself.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Serialization;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Shell
{
    [Export(typeof(SlideShowSettingsDialog))]
    public class SlideShowSettingsDialog : Window
    {
        static SlideShowSettingsDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlideShowSettingsDialog), new FrameworkPropertyMetadata(typeof(SlideShowSettingsDialog)));
        }
        [CommandHandler("ActivateSlideShowSettingsDialog")]
        public void ActivateSlideShowSettingsDialog()
        {
            // Each command builds a fresh window centered on the main window; ShowDialog blocks
            // until it is closed.
            var window = new SlideShowSettingsDialog();
            window.ShowInTaskbar = false;
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
    }
}
