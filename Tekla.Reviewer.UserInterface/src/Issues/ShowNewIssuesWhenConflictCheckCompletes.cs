/*
 * Turns issue indicators on after each successful conflict check, with the handler attached once
 * imports are satisfied. If the indicators are already enabled, new-issue indicators are enabled
 * as well. Otherwise only the indicators are switched on and IsNewEnabled is left as it was.
 */
using System.ComponentModel.Composition;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF.Composition;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface.Issues
{
    [SystemComponent]
    internal sealed class ShowNewIssuesWhenConflictCheckCompletes : IPartImportsSatisfiedNotification
    {
        [Import(typeof(IssueManagement))]
        public IssueManagement IssueManagement { private get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }

        public void OnImportsSatisfied()
        {
            IssueManagement.ConflictCheckCompletedWithSuccess += (s, e) =>
            {
                if (IssueIndicators.IsEnabled)
                {
                    IssueIndicators.IsNewEnabled = true;
                }
                else
                {
                    IssueIndicators.IsEnabled = true;
                }
            };
        }
    }
}
