namespace Tekla.Reviewer.UserInterface.Providers {
	using System;
	using System.ComponentModel.Composition;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;

    /// <summary>
    /// Provides common way for showing / getting information about issues.
    /// </summary>
    [Export(typeof(IPrimitiveInfoProvider))]
    public class IssueInfoProvider : IPrimitiveInfoProvider {

        [Import(typeof(IIssues))]
        public IIssues Issues { private get; set; }

        public bool CanProvideInfo(object item) {
            // The other getters cast without checks, so callers must test an item here first.
            return item is Tekla.Reviewer.Primitives.Issue;
        }

        public string GetAuthor(object item) {
            var issue = (Tekla.Reviewer.Primitives.Issue)item;
            return issue.UserName;
        }

        public DateTime GetModified(object item) {
            // Only the Primitive base is needed for the timestamp, which is shown in local time.
            var issue = (Primitive)item;
            return issue.Timestamp.ToLocalTime();
        }

        public string GetName(object item) {
            var issue = (Tekla.Reviewer.Primitives.Issue)item;
            // The issue is named after its rule (found in the issue index), so issues under the same
            // rule share a name.
            return Issues.GetConstraint(issue).Name;
        }
    }
}
