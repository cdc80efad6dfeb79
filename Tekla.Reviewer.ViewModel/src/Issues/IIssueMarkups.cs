namespace Tekla.Reviewer.ViewModel.Issues
{
  using Primitives;
  using WPF;
	using Tekla.Reviewer.ViewModel;

  /// <summary>View model of Issue Markups.</summary>
  public interface IIssueMarkups : IMarkupsSource, IItemsSource<ISelectableMarkup>
  {
    /// <summary>Gets existing violation markup.</summary>
    /// <param name="issue">Model of violation.</param>
    /// <returns>View model of violation markup.</returns>
    ISelectableMarkup this[Issue issue] { get; }

    /// <summary>Gets set of hidden issue markups.</summary>
    /// <value>Set of parent view models of hidden Issue Markups.</value>
    IObservableSet<IIssueInfo> HiddenItems { get; }

    /// <summary>Gets value indicating whether markups related to issues with specified state should be shown.</summary>
    /// <param name="state">Issue state.</param>
    bool GetIssueStateEnabled(IssueState state);

    /// <summary>Sets value indicating whether markups related to issues with specified state should be shown.</summary>
    /// <param name="state">Issue state.</param>
    /// <param name="value">Value indicating whether to show markups of specified issue status.</param>
    void SetIssueStateEnabled(IssueState state, bool value);
    
    /// <summary>Gets or sets value indicating whether issues with New status should be shown.</summary>
    /// <value>Value indicating whether markups of New issues should be shown.</value>
    bool IsNewEnabled { get; set; }

    /// <summary>Gets or sets value indicating whether issues with Pending status should be shown.</summary>
    /// <value>Value indicating whether markups of Pending issues should be shown.</value>
    bool IsPendingEnabled { get; set; }

    /// <summary>Gets or sets value indicating whether issues with Assigned status should be shown.</summary>
    /// <value>Value indicating whether markups of Assigned issues should be shown.</value>
    bool IsAssignedEnabled { get; set; }

    /// <summary>Gets or sets value indicating whether issues with Critical status should be shown.</summary>
    /// <value>Value indicating whether markups of Critical issues should be shown.</value>
    bool IsCriticalEnabled { get; set; }

    /// <summary>Gets or sets value indicating whether issues with Resolved status should be shown.</summary>
    /// <value>Value indicating whether markups of Resolved issues should be shown.</value>
    bool IsResolvedEnabled { get; set; }

    /// <summary>Gets or sets value indicating whether issues with Ignored status should be shown.</summary>
    /// <value>Value indicating whether markups of Ignored issues should be shown.</value>
    bool IsIgnoredEnabled { get; set; }
  }
}
