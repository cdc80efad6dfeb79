/*
 * Handles the named issue commands for toggling markup visibility and zooming the 3D view to
 * issues. Both toggle overloads ask the imported indicator service which issues are hidden and
 * then hide or unhide them. The zoom handler accepts an issue wrapper, a bare issue or an issue
 * group, and reduces each to plain issues. It then passes their markups, and the model parts
 * behind their linked entities, to the workspace in a single ZoomTo call.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
    [Export]
    public class IssueCommands
    {
        [Import]
        public IWorkspace Workspace { private get; set; }

        [Import]
        public IIssueIndicators IssueIndicators { private get; set; }

        [Import]
        public IModelParts ModelParts { private get; set; }

        [CommandHandler("IssueCommands.ToggleMarkups", typeof(IssueWrapper))]
        public void ToggleMarkups(IssueWrapper issueWrapper)
        {
            // A null wrapper is ignored; otherwise the one issue flips between hidden and shown.
            if (issueWrapper != null)
            {
                if (IssueIndicators.IsHidden(issueWrapper.WrappedIssue))
                {
                    IssueIndicators.Unhide(new[] { issueWrapper.WrappedIssue });
                }
                else
                {
                    IssueIndicators.Hide(new[] { issueWrapper.WrappedIssue });
                }
            }
        }

        [CommandHandler("IssueCommands.ToggleMarkups", typeof(IssueGroup))]
        public void ToggleMarkups(IssueGroup issueGroup)
        {
            if (issueGroup != null)
            {
                // The set drops duplicate issues, and the same set is both tested and passed to
                // Hide or Unhide.
                var issueGroupSet = issueGroup.ToHashSet();

                // The group is unhidden only when every member is hidden. A mix, e.g. two hidden
                // and one shown, hides all three. An empty group passes the All check and calls
                // Unhide with no issues.
                if (issueGroupSet.All(i => IssueIndicators.IsHidden(i)))
                {
                    IssueIndicators.Unhide(issueGroupSet);
                }
                else
                {
                    IssueIndicators.Hide(issueGroupSet);
                }
            }
        }

        [CommandHandler("ZoomToIssue", typeof(object))]
        public void ZoomToIssue(object param)
        {
            // A parameter that is none of the three handled types does nothing.
            var issueWrapper = param as IssueWrapper;
            if (issueWrapper != null)
            {
                ZoomToIssues(new[] { issueWrapper.WrappedIssue });
            }
            var issue = param as Primitives.Issue;
            if (issue != null)
            {
                ZoomToIssues(new[] { issue });
            }
            var issueGroup = param as IssueGroup;
            if (issueGroup != null)
            {
                ZoomToIssues(issueGroup.Issues.Select(wrapper => wrapper.WrappedIssue));
            }
        }

        private void ZoomToIssues(IEnumerable<Primitives.Issue> issues)
        {
            if (issues != null)
            {
                // Issues with no indicator give null and are filtered out, so there can be fewer
                // markups than issues.
                var markups = issues.Select(issue => IssueIndicators[issue]).Where(markup => markup != null);
                // Each issue's entity ids expand to every model part they map to, and each part
                // contributes its reference object.
                var parts = issues.SelectMany(issue => issue.Entities).SelectMany(id => ModelParts.GetParts(id)).Select(part => part.ReferenceObject);
                Workspace.ZoomTo(parts, markups);
            }
        }
    }
}
