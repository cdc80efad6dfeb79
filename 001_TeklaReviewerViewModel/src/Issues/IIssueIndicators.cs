using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Issue markers, shown per issue state.
    /// </summary>
    public interface IIssueIndicators : IPrimitiveIndicators<Issue>
    {
        bool IsNewEnabled { get; set; }

        bool IsPendingEnabled { get; set; }

        bool IsAssignedEnabled { get; set; }

        bool IsCriticalEnabled { get; set; }

        bool IsResolvedEnabled { get; set; }

        bool IsIgnoredEnabled { get; set; }

        Issue GetIssue(IMarkup markup);
    }
}
