/*
 * Shows an advertisement dialog each time the AdvertisementManagement raises Activate; the handler
 * is attached once MEF has filled both imports. All activations share one captured dialog
 * reference, so a new activation closes the dialog still open before showing the next. Each dialog
 * is modeless and centred on the workspace's window, or on the application's main window when the
 * workspace visual is not a Window.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.Advertisement;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Advertisement
{
    [SystemComponent]
    internal sealed class AdvertisementActivator : IPartImportsSatisfiedNotification
    {
        [Import(typeof(IWorkspace))]
        internal IWorkspace Workspace { private get; set; }

        [Import(typeof(AdvertisementManagement))]
        internal AdvertisementManagement AdvertisementManagement { get; set; }

        public void OnImportsSatisfied()
        {
            AdvertisementDialog advertisementDialog = null;
            AdvertisementManagement.Activate += (s, e) =>
            {
                if (advertisementDialog != null)
                    advertisementDialog.Close();

                advertisementDialog = new AdvertisementDialog()
                {
                    Owner = Workspace.Manipulator.Visual as Window ??
                            Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    AdvertisementData = e.AdvertisementData
                };

                advertisementDialog.Show();
            };
        }
    }
}
