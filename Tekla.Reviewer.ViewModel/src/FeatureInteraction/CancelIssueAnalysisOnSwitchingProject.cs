using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
  /// <summary>
  /// Issue analyses are cancelled when a project is deactivated so none keep running against it.
  /// </summary>
  // Not a system component: cancelling the issue analyses is SwitchProject's work, which does it once.
  internal class CancelIssueAnalysisOnSwitchingProject : IPartImportsSatisfiedNotification
  {
    [Import]
    public ProjectManagement ProjectManagement { get; set; }

    [Import]
    public IssueManagement IssueManagement { get; set; }

    public void OnImportsSatisfied()
    {
      ProjectManagement.Deactivated += ( s, e ) => { IssueManagement.CancelAll(); };
    }
  }
}
