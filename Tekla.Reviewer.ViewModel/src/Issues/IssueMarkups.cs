/*
 * Keeps the observable set of clash markups for issues, showing only those whose state is enabled,
 * whose associated entities are all visible and that are not in the hidden list. RebuildCache
 * reconciles the whole set whenever the imported issue collection, the visible entities, the
 * hidden list or the enabled states change, and it also refreshes per-entity issue counters and
 * subscribes to each issue's property changes. Single-issue state changes are collected in
 * _changedIssues and applied together on a 100 ms DispatcherTimer tick, which replaces the
 * affected markups and carries their selection over. The MEF imports must be set before any
 * rebuild runs, because rebuilds read Issues, ViewContext and SelectableItemIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;

using Tekla.Diagnostics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash;
using Tekla.WPF;

using MarkupEntityType = Tekla.ModelSharingFoundation.GeometricModel.MarkupEntityType;

namespace Tekla.Reviewer.ViewModel.Issues
{
    [DebuggerDisplay("Count = {_items.Count}/{_indexByIssue.Count}")]
    [Export(typeof(IMarkupsSource))]
    [Export(typeof(IIssueMarkups))]
    public class IssueMarkups
        : BindingSource
        , IIssueMarkups
        , IMarkupsSource
        , IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// RebuildCache compares a markup's type with this mapping to detect that an issue's state
        /// has changed. Any state not listed falls back to CriticalIssue.
        /// </summary>
        private static MarkupEntityType ToMarkupEntityType(IssueState state)
        {
            switch (state)
            {
                case IssueState.New:
                    return MarkupEntityType.NewIssue;

                case IssueState.Pending:
                    return MarkupEntityType.PendingIssue;

                case IssueState.Assigned:
                    return MarkupEntityType.AssignedIssue;

                case IssueState.Critical:
                    return MarkupEntityType.CriticalIssue;

                case IssueState.Resolved:
                    return MarkupEntityType.ResolvedIssue;

                case IssueState.Ignored:
                    return MarkupEntityType.IgnoredIssue;

                default:
                    return MarkupEntityType.CriticalIssue;
            }
        }

        /// <summary>
        /// Batches State changes so that a burst of edits leads to one markup update per tick
        /// instead of one per event.
        /// </summary>
        private DispatcherTimer _propertyChangedTimer;

        #region Private members

        /// <summary>
        /// Filled by the constructor with every IssueState set to false, so no markup appears until
        /// a state is enabled. The indexer lookups below rely on every enum value being present.
        /// </summary>
        private readonly Dictionary<IssueState, bool> _enabledByState = new Dictionary<IssueState, bool>();
        /// <summary>
        /// The published markup set. It is only replaced through IntersectUnionWith, so observers
        /// see incremental collection changes.
        /// </summary>
        private readonly ObservableSet<ISelectableMarkup> _items = new ObservableSet<ISelectableMarkup>();
        /// <summary>
        /// Maps each shown issue to its current markup. AddMarkup inserts with Dictionary.Add, so a
        /// stale entry must be removed before a replacement is added.
        /// </summary>
        private readonly Dictionary<Issue, ISelectableMarkup> _indexByIssue = new Dictionary<Issue, ISelectableMarkup>();
        /// <summary>
        /// Issues whose PropertyChanged handler is attached; it prevents subscribing twice and lets
        /// removed issues be unsubscribed.
        /// </summary>
        private readonly HashSet<Issue> _trackedIssues = new HashSet<Issue>();
        private readonly ObservableSet<IIssueInfo> _hiddenItems = new ObservableSet<IIssueInfo>();
        private HashSet<Issue> _changedIssues = new HashSet<Issue>();
        /// <summary>
        /// Entities whose IssueCounter was set by the previous rebuild, kept so counters of
        /// entities no longer linked to any issue can be reset to zero.
        /// </summary>
        private HashSet<ISelectableEntity> _countedEntities = new HashSet<ISelectableEntity>();
        #endregion

        public IssueMarkups()
        {
            foreach (var type in Enum.GetValues(typeof(IssueState)).Cast<IssueState>())
                _enabledByState.Add(type, false);

            _hiddenItems.CollectionChanged += HiddenItemsChanged;

            _propertyChangedTimer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(100),
                };
            _propertyChangedTimer.Tick += OnIssuePropertyChangedTimerTick;
        }

        /// <summary>
        /// Any change to the issue collection or to the visible entities triggers a full rebuild;
        /// the event arguments are ignored.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Issues.AddCollectionChangedHandler(RebuildCache);
            ViewContext.VisibleEntities.AddCollectionChangedHandler(RebuildCache);
        }

        public ISelectableMarkup this[Issue issue]
        {
            get 
            {
                if (issue == null)
                    throw new ArgumentNullException("issue");

                return _indexByIssue.GetValueOrDefault(issue); 
            }
        }

        /// <summary>
        /// Subscribes at most once per issue, because RebuildCache calls this for every issue on
        /// every rebuild.
        /// </summary>
        private void AddTrackedIssue(Issue issue)
        {
            if (!_trackedIssues.Contains(issue))
            {
                _trackedIssues.Add(issue);
                issue.AddPropertyChangedHandler(OnIssuePropertyChanged);
            }
        }

        private void RemoveTrackedIssue(Issue issue)
        {
            if (_trackedIssues.Contains(issue))
            {
                issue.RemovePropertyChangedHandler(OnIssuePropertyChanged);
                _trackedIssues.Remove(issue);
            }
        }

        /// <summary>
        /// Hiding or unhiding an issue raises the HiddenItems notification and forces a full
        /// rebuild with Reset arguments.
        /// </summary>
        private void HiddenItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HiddenItems");
            RebuildCache(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Only State changes matter here, since state decides both the enabled filter and the
        /// markup type. Other property changes are ignored.
        /// </summary>
        private void OnIssuePropertyChanged(object sender, PropertyChangedEventArgs arg)
        {
            var issue = sender as Issue;
            if (issue != null && "State".Equals(arg.PropertyName))
            {
                _changedIssues.Add(issue);
                _propertyChangedTimer.Start();
            }
        }

        /// <summary>
        /// Stopping first means one tick handles the whole batch. removables starts as a copy of
        /// _items and ends as the full set to keep. For example, with _items {A for issue 1, B for
        /// issue 2} and issue 1 changed, A is dropped, a new A' is added if issue 1 still passes
        /// the filters, _items becomes {A', B}, and A' is selected if A was.
        /// </summary>
        private void OnIssuePropertyChangedTimerTick(object sender, EventArgs e)
        {
            _propertyChangedTimer.Stop();

            var removables = new HashSet<ISelectableMarkup>(_items);
            var selectables = new HashSet<ISelectableMarkup>();
            
            foreach (var issue in _changedIssues)
            {
                // The issue is looked up again by identifier so the current info from the imported
                // collection is used.
                var info = Issues[issue.Identifier];
                var wasSelected = false;

                ISelectableMarkup oldMarkup;
                if (_indexByIssue.TryGetValue(info.Issue, out oldMarkup))
                {
                    wasSelected = oldMarkup.IsSelected;
                    _indexByIssue.Remove(info.Issue);
                    removables.Remove(oldMarkup);
                }

                // Applies the same three filters as RebuildCache, but without updating entity
                // counters.
                if (GetIssueStateEnabled(info.Issue.State) && AllAssociatedEntitiesVisible(info) && !_hiddenItems.Contains(info))
                {
                    var newMarkup = AddMarkup(info);
                    if (newMarkup != null)
                    {
                        removables.Add(newMarkup);
                        if (wasSelected)
                            selectables.Add(newMarkup);
                    }
                }
            }

            _changedIssues.Clear();
            _items.IntersectUnionWith(removables);
            ViewContext.SelectedItems.UnionWith(selectables);
        }

        /// <summary>
        /// Walks every issue, reuses or rebuilds its markup, updates entity counters, replaces
        /// _items, drops index entries for issues no longer shown, and unsubscribes issues that
        /// have left the collection.
        /// </summary>
        private void RebuildCache(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            using (var _ = new PerformanceTracer("IssueMarkups.RebuildCache"))
            {
                var counterBySelectableEntity = new Dictionary<ISelectableEntity, int>();
                var validMarkups = new HashSet<ISelectableMarkup>();
                var visibleIssues = new HashSet<Issue>();
                var availableIssues = new HashSet<Issue>();

                foreach (var issueInfo in Issues)
                {
                    // AllAssociatedEntitiesVisible is evaluated first, so counters include every
                    // issue linked to an entity, even when its state is disabled or it is hidden.
                    if (AllAssociatedEntitiesVisible(issueInfo, counterBySelectableEntity) && GetIssueStateEnabled(issueInfo.Issue.State) && !_hiddenItems.Contains(issueInfo))
                    {
                        ISelectableMarkup markup;
                        // An existing markup is reused only while its type still matches the
                        // issue's state. Otherwise the old index entry is removed first, because
                        // AddMarkup would throw on a duplicate key.
                        if (!_indexByIssue.TryGetValue(issueInfo.Issue, out markup) || markup.MarkupEntityType != ToMarkupEntityType(issueInfo.Issue.State))
                        {
                            if (markup != null)
                                _indexByIssue.Remove(issueInfo.Issue);
                            markup = AddMarkup(issueInfo);
                        }

                        if (markup != null)
                            validMarkups.Add(markup);
                        visibleIssues.Add(issueInfo.Issue);
                    }
                    // Every issue is tracked, even one that is filtered out, so a later state
                    // change can bring its markup back through the timer.
                    AddTrackedIssue(issueInfo.Issue);
                    availableIssues.Add(issueInfo.Issue);
                }

                // Entities counted in the previous rebuild but no longer linked to any issue are reset.
                foreach (var staleEntity in _countedEntities.Where(entity => !counterBySelectableEntity.ContainsKey(entity)))
                {
                    var staleSelectable = SelectableItemIndex.GetSelectableEntity(staleEntity.ReferenceObject);
                    if (staleSelectable != null)
                        staleSelectable.IssueCounter = 0;
                }
                // Stores the entities counted in this pass so the next rebuild can find stale
                // ones.
                _countedEntities = new HashSet<ISelectableEntity>(counterBySelectableEntity.Keys);

                // Update visible issue counters.
                foreach (var keyValue in counterBySelectableEntity)
                {
                    var selectableEntity = SelectableItemIndex.GetSelectableEntity(keyValue.Key.ReferenceObject);
                    if (selectableEntity != null)
                        selectableEntity.IssueCounter = keyValue.Value;
                }

                _items.IntersectUnionWith(validMarkups);

                Func<Issue, bool> invalidWhere = issue => !visibleIssues.Contains(issue);
                // ToArray copies the keys so entries can be removed from the dictionary while
                // iterating.
                var invalidKeys = _indexByIssue.Keys.ToArray().Where(invalidWhere);
                foreach (var invalidKey in invalidKeys)
                    _indexByIssue.Remove(invalidKey);

                // Tracked issues that no longer appear in Issues are unsubscribed.
                var untrackedIssues = new HashSet<Issue>(_trackedIssues);
                untrackedIssues.ExceptWith(availableIssues);
                foreach (var untrackedIssue in untrackedIssues)
                    RemoveTrackedIssue(untrackedIssue);
            }
        }

        /// <summary>
        /// Returns true only when every entity resolves to a selectable entity that is visible, so
        /// an issue with no entities counts as visible. The loop never stops early, so every
        /// resolved entity is counted. For example, with E1 visible and E2 unresolved, the result
        /// is false and E1's counter still rises by one.
        /// </summary>
        private bool AllAssociatedEntitiesVisible(IIssueInfo issueInfo, IDictionary<ISelectableEntity, int> counterBySelectableEntity = null)
        {
            var result = true;

            var associatedEntieties = issueInfo.Issue.Entities.Select(entity => SelectableItemIndex.GetSelectableEntity(entity));
            foreach (var selectableEntity in associatedEntieties)
            {
                if (selectableEntity != null)
                {
                    if (counterBySelectableEntity != null)
                    {
                        var counter = counterBySelectableEntity.GetOrAdd(selectableEntity);
                        counterBySelectableEntity[selectableEntity] = ++counter;
                    }

                    result &= selectableEntity.IsVisible;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Only issues with ClashDetails get a markup. Any other issue returns null and is not
        /// indexed. Callers must make sure the issue is not already in _indexByIssue.
        /// </summary>
        private ISelectableMarkup AddMarkup(IIssueInfo issueInfo)
        {
            ISelectableMarkup result = null;

            var details = issueInfo.Issue.Details as ClashDetails;
            if (details != null)
            {
                var clash = details.Clash;
                var markupWithoutSegments = clash.ToMarkup(1);
                var markupWithSegments = clash.ToMarkupWithSegments(1);

                result = new SelectableMarkup(markupWithoutSegments, ToMarkupEntityType(issueInfo.Issue.State), issueInfo, markupWithSegments);
                _indexByIssue.Add(issueInfo.Issue, result);
            }

            return result;
        }

        public bool GetIssueStateEnabled(IssueState state)
        {
            return _enabledByState[state];
        }

        /// <summary>
        /// Does nothing when the value is unchanged. Otherwise it raises the per-state name, such
        /// as "IsCriticalEnabled", which matches the properties below, then IsEnabled, then
        /// rebuilds.
        /// </summary>
        public void SetIssueStateEnabled(IssueState state, bool value)
        {
            if (_enabledByState[state] != value)
            {
                _enabledByState[state] = value;
                RaisePropertyChanged(string.Format("Is{0}Enabled", state));
                RaisePropertyChanged("IsEnabled");
                RebuildCache(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public bool IsNewEnabled
        {
            get { return GetIssueStateEnabled(IssueState.New); }
            set { SetIssueStateEnabled(IssueState.New, value); }
        }

        public bool IsPendingEnabled
        {
            get { return GetIssueStateEnabled(IssueState.Pending); }
            set { SetIssueStateEnabled(IssueState.Pending, value); }
        }

        public bool IsAssignedEnabled
        {
            get { return GetIssueStateEnabled(IssueState.Assigned); }
            set { SetIssueStateEnabled(IssueState.Assigned, value); }
        }

        public bool IsCriticalEnabled
        {
            get { return GetIssueStateEnabled(IssueState.Critical); }
            set { SetIssueStateEnabled(IssueState.Critical, value); }
        }

        public bool IsResolvedEnabled
        {
            get { return GetIssueStateEnabled(IssueState.Resolved); }
            set { SetIssueStateEnabled(IssueState.Resolved, value); }
        }

        public bool IsIgnoredEnabled
        {
            get { return GetIssueStateEnabled(IssueState.Ignored); }
            set { SetIssueStateEnabled(IssueState.Ignored, value); }
        }

        /// <summary>
        /// Reads true when any state is enabled. Setting it applies the value to every state,
        /// notifies only the states that changed, and rebuilds once at the end.
        /// </summary>
        public bool IsEnabled
        {
            get { return _enabledByState.Any(pair => pair.Value); }
            set
            {
                var invalidated = false;
                foreach (var type in Enum.GetValues(typeof(IssueState)).Cast<IssueState>().Where(issueState => _enabledByState[issueState] != value))
                {
                    invalidated = true;
                    _enabledByState[type] = value;
                    RaisePropertyChanged(string.Format("Is{0}Enabled", type));
                }
                if (invalidated)
                {
                    RaisePropertyChanged("IsEnabled");
                    RebuildCache(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public IObservableSet<IIssueInfo> HiddenItems
        {
            get { return _hiddenItems; }
        }

        public IEnumerable<ISelectableMarkup> Items
        {
            get { return _items; }
        }

        [Import(typeof(IConstrains))]
        public IConstrains Constrains { get; set; }

        [Import(typeof(IIssues))]
        public IIssues Issues { get; set; }

        [Import(typeof(IModels))]
        public IModels Models { get; set; }

        /// <summary>
        /// Resolves model entities to their selectable wrappers. A null result makes an issue count
        /// as not visible.
        /// </summary>
        [Import(typeof(ISelectableItemIndex))]
        public ISelectableItemIndex SelectableItemIndex { get; set; }

        [Import(typeof(IViewportContext))]
        public IViewportContext ViewContext { get; set; }
    }
}
