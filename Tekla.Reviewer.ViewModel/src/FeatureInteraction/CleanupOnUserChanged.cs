/*
 * When the signed-in identity changes, saves and closes the open project, switches the main window
 * to the project library and closes the navigation session. The composition container fills the
 * four imports before calling OnImportsSatisfied, so the handler can use them once it is attached.
 */
#region Using directives

using System.ComponentModel.Composition;

using Tekla.Reviewer.ViewModel.Online;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Principal;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;

#endregion

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    internal class CleanupOnUserChanged : IPartImportsSatisfiedNotification
    {
        [Import]
        public TeklaPrincipal Principal { get; set; }

        [Import]
        public ProjectManagement ProjectManagement { get; set; }

        [Import]
        public NavigationManager NavigationManager { get; set; }

        [Import]
        public MainWindowVM MainWindowVM { get; set; }

        public void OnImportsSatisfied()
        {
            // Runs on every identity change, and its three steps execute in order on the thread
            // that raises the event.
            Principal.IdentityChanged += (s, e) =>
                {
                    ProjectManagement.SaveAndClose();

                    MainWindowVM.ViewType = MainWindowViewType.ProjectLibrary;

                    NavigationManager.CloseSession();
                };
        }
    }
}
