/*
 * Keeps one 3D-view markup per displayable issue and maps between issues and their markups. A
 * markup exists only while the indicators are enabled, a project is active, the issue's state is
 * enabled and the issue is not hidden. Any change to one of these, to the project's issues, or to
 * model readiness makes UpdateIndicators remove every markup and add them anew, then raise
 * Changed. Hiding and unhiding also raise HiddenCollectionChanged with only the issues that
 * actually changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ObservableCollections;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// One marker per issue at its markup position, in the style of its state; the markers of a
    /// state are drawn only while that state is enabled, hidden issues get none.
    /// </summary>
    [Export(typeof(IIssueIndicators))]
    [SystemComponent]
    internal sealed class IssueIndicators : BindingSource, IIssueIndicators, IPartImportsSatisfiedNotification
    {
        private readonly Dictionary<Issue, IMarkup> _markups = new Dictionary<Issue, IMarkup>();
        private readonly HashSet<Issue> _hidden = new HashSet<Issue>();
        /// <summary>
        /// Every state starts enabled. Distinct guards against enum members that share a value,
        /// which ToDictionary would reject as duplicate keys.
        /// </summary>
        private readonly Dictionary<IssueState, bool> _enabled = Enum.GetValues(typeof(IssueState)).Cast<IssueState>().Distinct().ToDictionary(s => s, s => true);
        /// <summary>
        /// Starts false, so no markups are drawn until IsEnabled is set.
        /// </summary>
        private bool _isEnabled;

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        public event EventHandler Changed;

        public event EventHandler<CollectionModifiedEventArgs<Issue>> HiddenCollectionChanged;

        public void OnImportsSatisfied()
        {
            // Any change to the issue collection redraws every markup, not only the ones affected.
            ProjectData.Issues.CollectionChanged += (s, e) => UpdateIndicators();
            // The 3D view of a newly opened project starts empty; its markers are drawn again once its models are in.
            ModelParts.Ready += (s, e) => UpdateIndicators();
            // Only visual-state events for markups are forwarded, with their original arguments;
            // other workspace changes are dropped.
            Workspace.Changed += (s, e) =>
            {
                if (e is VisualStateChangedEventArgs<IMarkup>)
                    Changed.Raise(this, e);
            };
        }

        public bool IsEnabled { get { return _isEnabled; } set { if (_isEnabled != value) { _isEnabled = value; RaisePropertyChanged("IsEnabled"); UpdateIndicators(); } } }

        public bool IsNewEnabled { get { return _enabled[IssueState.New]; } set { SetEnabled(IssueState.New, value, "IsNewEnabled"); } }

        public bool IsPendingEnabled { get { return _enabled[IssueState.Pending]; } set { SetEnabled(IssueState.Pending, value, "IsPendingEnabled"); } }

        public bool IsAssignedEnabled { get { return _enabled[IssueState.Assigned]; } set { SetEnabled(IssueState.Assigned, value, "IsAssignedEnabled"); } }

        public bool IsCriticalEnabled { get { return _enabled[IssueState.Critical]; } set { SetEnabled(IssueState.Critical, value, "IsCriticalEnabled"); } }

        public bool IsResolvedEnabled { get { return _enabled[IssueState.Resolved]; } set { SetEnabled(IssueState.Resolved, value, "IsResolvedEnabled"); } }

        public bool IsIgnoredEnabled { get { return _enabled[IssueState.Ignored]; } set { SetEnabled(IssueState.Ignored, value, "IsIgnoredEnabled"); } }

        public IMarkup this[Issue issue]
        {
            // An issue that is hidden, in a disabled state, or looked up while the indicators are
            // off has no entry and yields null.
            get { IMarkup markup; return issue != null && _markups.TryGetValue(issue, out markup) ? markup : null; }
        }

        public Issue GetIssue(IMarkup markup)
        {
            // A markup whose data object is not an issue, such as a measurement markup, yields
            // null.
            return markup == null ? null : markup.DataObject as Issue;
        }

        public IEnumerable<Issue> GetPrimitives(IEnumerable<IMarkup> markups)
        {
            // Markups from other owners, and markups whose issue has no current entry, are
            // dropped; repeated issues appear once, and the result is a materialized list.
            return markups.Select(GetIssue).Where(issue => issue != null && _markups.ContainsKey(issue)).Distinct().ToList();
        }

        public bool HasIndicator(Issue primitive)
        {
            return this[primitive] != null;
        }

        public bool IsSelected(Issue primitive)
        {
            return HasIndicator(primitive) && Workspace.Markups.IsSelected(this[primitive]);
        }

        public bool IsHighlighted(Issue primitive)
        {
            return HasIndicator(primitive) && Workspace.Markups.IsHighlighted(this[primitive]);
        }

        public bool IsHidden(Issue primitive)
        {
            // Hidden state is kept apart from the markups, so an issue stays hidden across
            // redraws, state toggles and periods when the indicators are off.
            return _hidden.Contains(primitive);
        }

        public void Hide(IEnumerable<Issue> primitives)
        {
            // HashSet.Add returns false for issues already hidden, so only newly hidden ones are
            // reported. ToArray forces the adds to run.
            var added = primitives.Where(_hidden.Add).ToArray();
            if (added.Length > 0)
                HiddenChanged(added, null);
        }

        public void Unhide(IEnumerable<Issue> primitives)
        {
            // Likewise, only issues that were actually hidden count as removed; an empty result
            // raises no event and skips the redraw.
            var removed = primitives.Where(_hidden.Remove).ToArray();
            if (removed.Length > 0)
                HiddenChanged(null, removed);
        }

        /// <summary>
        /// Draws the markers again from the project's issues, their states and the hidden set.
        /// </summary>
        public void UpdateIndicators()
        {
            // The markups are copied to a list before removal because the dictionary is cleared
            // right after.
            Workspace.Markups.Remove(_markups.Values.ToList());
            _markups.Clear();
            if (_isEnabled && ProjectData.ActiveProject != null)
            {
                // Each markup carries its issue as its data object, so GetIssue can map it back.
                foreach (var issue in ProjectData.Issues.Where(i => _enabled[i.State] && !IsHidden(i)))
                {
                    var markup = Workspace.Markups.Add(GetMarkupEntityType(issue.State), issue.ToMarkupWithSegments(issue.Id));
                    markup.DataObject = issue;
                    _markups.Add(issue, markup);
                }
            }

            // Raised even when the indicators are off, so listeners also learn that markups have
            // disappeared.
            Changed.Raise(this, EventArgs.Empty);
        }

        public IEnumerator<Issue> GetEnumerator()
        {
            // Returns a copy, so callers can keep enumerating while a redraw refills the
            // dictionary.
            return _markups.Keys.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static MarkupEntityType GetMarkupEntityType(IssueState state)
        {
            switch (state)
            {
                case IssueState.Pending: return PresentationStyles.ConflictPending;
                case IssueState.Assigned: return PresentationStyles.ConflictAssigned;
                case IssueState.Critical: return PresentationStyles.ConflictCritical;
                case IssueState.Resolved: return PresentationStyles.ConflictResolved;
                case IssueState.Ignored: return PresentationStyles.ConflictIgnored;
                // New, and any state not listed above, uses the new-conflict style.
                default: return PresentationStyles.ConflictNew;
            }
        }

        private void SetEnabled(IssueState state, bool enabled, string propertyName)
        {
            // Setting a state to its current value does nothing and avoids a redraw.
            if (_enabled[state] == enabled)
                return;
            _enabled[state] = enabled;
            RaisePropertyChanged(propertyName);
            UpdateIndicators();
        }

        private void HiddenChanged(Issue[] added, Issue[] removed)
        {
            // The event is raised before the redraw, so handlers see the new hidden set while the
            // old markups are still in place.
            HiddenCollectionChanged.Raise(this, new CollectionModifiedEventArgs<Issue>(added, removed));
            UpdateIndicators();
        }
    }
}
