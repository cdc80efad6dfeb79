/*
 * Switches the main window to the help center view after each navigation. The handler is attached
 * in OnImportsSatisfied, once composition has filled both imports.
 */
using System.ComponentModel.Composition;

using Tekla.Reviewer.ViewModel.Online;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    internal class SwitchMainWindowViewOnNavigation : IPartImportsSatisfiedNotification
    {
        [Import]
        public NavigationManager NavigationManager { get; set; }

        [Import]
        public MainWindowVM MainWindowVM { get; set; }

        public void OnImportsSatisfied()
        {
            NavigationManager.Navigated += (s, e) => MainWindowVM.ViewType = MainWindowViewType.HelpCenter;
        }
    }
}
