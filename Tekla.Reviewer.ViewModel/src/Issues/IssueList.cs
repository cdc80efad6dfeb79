/*
 * Builds the rows of the grouped issue list from the project's issues: one wrapper per issue and
 * one group header per rule. Items yields each header, followed by its issues when the group is
 * expanded. Refresh reconciles wrappers and groups with the project and keeps the existing ones.
 * It runs when issues change, when hidden issues change in the indicators, and when model parts
 * become ready. Selection and highlight are held twice, as flags on the wrappers and in two
 * observable collections, and ReplaceStates keeps the two in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// The project's issues grouped by rule: one wrapper per issue, kept while the issue lives so
    /// its list states survive a refresh.
    /// </summary>
    [Export(typeof(IssueList))]
    public sealed class IssueList : BindingSource, IItemsListViewModel, IPartImportsSatisfiedNotification
    {
        private readonly Dictionary<Issue, IssueWrapper> _wrappers = new Dictionary<Issue, IssueWrapper>();
        private readonly Dictionary<Constraint, IssueGroup> _groups = new Dictionary<Constraint, IssueGroup>();
        private bool _isViewVisible;

        public IssueList()
        {
            IssueListSelectedItems = new ObservableCollection<object>();
            // The list's selection cleared from outside unselects its rows too.
            IssueListSelectedItems.CollectionChanged += (s, e) =>
            {
                // Only a Reset clears the flags; removing single items from outside leaves their
                // wrappers marked.
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                    foreach (var wrapper in _wrappers.Values)
                        wrapper.IsSelected = false;
            };
            IssueListHighlightedItems = new ObservableCollection<object>();
            // GetItems is an iterator, so Items re-reads the current groups on every refresh
            // instead of holding a fixed list.
            Items = new CollectionBindingSource<object> { ItemsSource = GetItems() };
        }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { get; set; }

        public void OnImportsSatisfied()
        {
            ProjectData.Issues.CollectionChanged += (s, e) => Refresh();
            IssueIndicators.HiddenCollectionChanged += (s, e) => Refresh();
            ModelParts.Ready += (s, e) => Refresh();
            Refresh();
        }

        public event EventHandler<EventArgs<object>> ScrollIntoView;

        public CollectionBindingSource<object> Items { get; private set; }

        public IEnumerable<IssueWrapper> IssueItems
        {
            get { return _wrappers.Values; }
        }

        public IEnumerable<IssueGroup> IssueGroups
        {
            get { return _groups.Values; }
        }

        public IssueWrapper this[Issue issue]
        {
            get { IssueWrapper wrapper; return issue != null && _wrappers.TryGetValue(issue, out wrapper) ? wrapper : null; }
        }

        public ObservableCollection<object> IssueListSelectedItems { get; private set; }

        public ObservableCollection<object> IssueListHighlightedItems { get; private set; }

        public bool IsSelectionBusy { get; set; }

        public bool IsHighlightBusy { get; set; }

        public bool IsViewVisible
        {
            get { return _isViewVisible; }
            set { if (_isViewVisible != value) { _isViewVisible = value; RaisePropertyChanged("IsViewVisible"); } }
        }

        public bool Contains(Issue issue)
        {
            return this[issue] != null;
        }

        /// <summary>
        /// Reads the issues of the project again; issues and rules that are gone lose their rows.
        /// </summary>
        public void Refresh()
        {
            var issues = ProjectData.Issues.ToArray();
            // Wrappers are keyed by issue, so an issue still in the project keeps its wrapper and
            // the flags set on it.
            foreach (var gone in _wrappers.Keys.Except(issues).ToArray())
                _wrappers.Remove(gone);
            foreach (var issue in issues.Where(i => !_wrappers.ContainsKey(i)))
                _wrappers.Add(issue, new IssueWrapper(ModelParts, issue, ProjectData.Issues.GetConstraint(issue)));
            foreach (var wrapper in _wrappers.Values)
                wrapper.IsVisible = !IssueIndicators.IsHidden(wrapper.WrappedIssue);

            // Issues within a group are ordered by Id, for example 7, 12, 30, whatever order the
            // project holds them in.
            var byRule = _wrappers.Values.GroupBy(w => w.Constraint).ToDictionary(g => g.Key, g => g.OrderBy(w => w.WrappedIssue.Id).ToArray());
            foreach (var gone in _groups.Keys.Except(byRule.Keys).ToArray())
                _groups.Remove(gone);
            foreach (var rule in byRule)
            {
                IssueGroup group;
                if (!_groups.TryGetValue(rule.Key, out group))
                    _groups.Add(rule.Key, group = new IssueGroup(this) { Property = "Constraint", PropertyKey = rule.Key.Identifier });
                group.PropertyValue = rule.Key.Name;
                group.Issues = rule.Value;
                // Example: three issues with one hidden give null, all three hidden give false,
                // none hidden give true. A group never has zero issues here, since groups are
                // built from existing wrappers.
                group.IsVisible = rule.Value.All(w => w.IsVisible) ? true : rule.Value.Any(w => w.IsVisible) ? (bool?)null : false;
            }

            // Rebuilds the displayed rows through GetItems once groups and issues are up to date.
            Items.Refresh();
            RaisePropertyChanged("IssueItems", "IssueGroups");
        }

        public void SelectIssues(IEnumerable<Issue> issues)
        {
            ReplaceStates(issues, IssueListSelectedItems, (w, on) => w.IsSelected = on);
        }

        public void HighlightIssues(IEnumerable<Issue> issues)
        {
            ReplaceStates(issues, IssueListHighlightedItems, (w, on) => w.IsHighlighted = on);
        }

        /// <summary>
        /// Opens the issue's group and asks the view to bring its row into sight.
        /// </summary>
        public void ScrollIntoListView(Issue issue)
        {
            var wrapper = this[issue];
            if (wrapper == null)
                return;
            // The wrapper's rule always has a group, since Refresh builds groups from the
            // wrappers. Expanding refreshes Items, so the row exists before the view is asked to
            // scroll to it.
            _groups[wrapper.Constraint].IsExpanded = true;
            // Selecting the issue replaces any previous selection in the list.
            SelectIssues(new[] { issue });
            ScrollIntoView.Raise(this, new EventArgs<object>(wrapper));
        }

        [CommandHandler("IssueList.ToggleGroupExpandedState", typeof(object))]
        public void ToggleGroupExpandedState(object parameter)
        {
            var group = parameter as IssueGroup;
            if (group != null)
                group.IsExpanded = !group.IsExpanded;
        }

        private void ReplaceStates(IEnumerable<Issue> issues, ObservableCollection<object> items, Action<IssueWrapper, bool> setState)
        {
            // Issues with no wrapper are skipped, and repeated issues collapse to one entry.
            var wrappers = issues.Select(i => this[i]).Where(w => w != null).Distinct().ToArray();
            // Old entries are unflagged before Clear. For the selection collection, Clear also
            // raises a Reset, which unflags every wrapper once more before the new ones are
            // flagged.
            foreach (var old in items.OfType<IssueWrapper>())
                setState(old, false);
            items.Clear();
            foreach (var wrapper in wrappers)
            {
                setState(wrapper, true);
                items.Add(wrapper);
            }
        }

        private IEnumerable<object> GetItems()
        {
            // Groups are sorted by rule name; each expanded group is followed by its issues in Id
            // order.
            foreach (var group in _groups.Values.OrderBy(g => g.PropertyValue))
            {
                yield return group;
                if (group.IsExpanded)
                    foreach (var wrapper in group.Issues)
                        yield return wrapper;
            }
        }
    }
}
