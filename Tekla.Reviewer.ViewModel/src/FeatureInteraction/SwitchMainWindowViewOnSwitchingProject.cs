using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
  /// <summary>
  /// Switches the main window to the workspace on activation and back to the library on
  /// deactivation.
  /// </summary>
  // Not a system component: switching the main window view is SwitchProject's work, which does it once.
  internal class SwitchMainWindowViewOnSwitchingProject : IPartImportsSatisfiedNotification
  {
    [Import]
    public ProjectManagement ProjectManagement { get; set; }

    [Import]
    public MainWindowVM MainWindowVM { get; set; }

    public void OnImportsSatisfied()
    {
      ProjectManagement.Activated += ( s, e ) => { MainWindowVM.ViewType = MainWindowViewType.Workspace; };
      // Only leaves the workspace view, so any other view the user chose stays open.
      ProjectManagement.Deactivated += ( s, e ) => { if ( MainWindowVM.ViewType == MainWindowViewType.Workspace ) MainWindowVM.ViewType = MainWindowViewType.ProjectLibrary; };
    }
  }
}
