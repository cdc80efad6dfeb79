namespace Tekla.Reviewer.ViewModel.Issues
{
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// The markers of clash issues, shown by issue state.
    /// </summary>
    public interface IIssueIndicators : IPrimitiveIndicators<Issue>
    {
        bool IsNewEnabled { get; set; }

        bool IsPendingEnabled { get; set; }

        bool IsAssignedEnabled { get; set; }

        bool IsCriticalEnabled { get; set; }

        bool IsResolvedEnabled { get; set; }

        bool IsIgnoredEnabled { get; set; }

        /// <summary>
        /// The marker of the issue, or null when it has none.
        /// </summary>
        IMarkup this[Issue issue] { get; }

        /// <summary>
        /// The issue the marker stands for, or null.
        /// </summary>
        Issue GetIssue(IMarkup markup);

        void UpdateIndicators();
    }
}
