using System.Windows;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Shell
{
    /// <summary>
    /// The units of quantities, model positions and measurements, one list each.
    /// </summary>
    public partial class UnitSettingsDialog : Window
    {
        public UnitSettingsDialog()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Opens the units dialog, modal and centred on the main window; the handler is no window
    /// itself, so no hidden window outlives the main one.
    /// </summary>
    internal sealed class ShowUnitSettingsDialog
    {
        [CommandHandler("ActivateUnitSettingsDialog")]
        public void Show()
        {
            new UnitSettingsDialog { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
