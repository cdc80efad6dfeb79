/*
 * Keeps a flat collection of issue wrappers built from the imported constraint collection, and
 * exports it through MEF both as the issue collection and as a lookup source keyed by identifier.
 * Once imports are satisfied, it follows the constraint collection: adds, removes and resets
 * create or dispose the per-constraint info objects, patch or rebuild the issue index, and then
 * raise collection and Count notifications. Each tracked constraint also has a property-changed
 * handler, so a change to its Issues property is diffed against the index. The identifier-keyed
 * dictionary is the one store behind enumeration, Count, the lookups and NextId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using Tekla.Diagnostics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Issues
{
    [DebuggerDisplay("Count = {Count}")]
    [Export(typeof(IDataSource))]
    [Export(typeof(IIssues))]
    public class Issues : IIssues, IPartImportsSatisfiedNotification, IDataSource
    {
        #region Private Fields
        /// <summary>
        /// Per-constraint infos in insertion order. Consumers see them only through the read-only
        /// view, so they can observe changes but not mutate the list.
        /// </summary>
        private readonly ObservableCollection<IConstrainInfo> _constrainInfos = new ObservableCollection<IConstrainInfo>();
        /// <summary>
        /// The same infos keyed by constraint identifier, used to find the info for a constraint
        /// that raised a property change. Every add and remove path updates this together with
        /// _constrainInfos, so the two hold the same infos.
        /// </summary>
        private readonly Dictionary<string, IConstrainInfo> _constrainInfosIndexById = new Dictionary<string, IConstrainInfo>();
        /// <summary>
        /// Maps issue identifier to its wrapper and is the actual content of this collection.
        /// Enumeration follows dictionary order, not constraint order.
        /// </summary>
        private readonly Dictionary<string, IIssueInfo> _issueInfosIndexById = new Dictionary<string, IIssueInfo>();
        private readonly ReadOnlyObservableCollection<IConstrainInfo> _constrainInfosReadOnlyView;
        #endregion

        public Issues()
        {
            // The view wraps the live collection, so it reflects later adds and removes without
            // being rebuilt.
            _constrainInfosReadOnlyView = new ReadOnlyObservableCollection<IConstrainInfo>(_constrainInfos);
        }

        #region IPartImportsSatisfiedNotification Members
        //from IPartImportsSatisfiedNotification
        public void OnImportsSatisfied()
        {
            // Subscribing is deferred to this point because Constrains is only assigned by the
            // import after construction.
            Constrains.AddCollectionChangedHandler(OnConstrainsCollectionChanged);
        }

        #endregion IPartImportsSatisfiedNotification Members

        #region IDataSource Members

        /// <summary>
        /// Gets issue
        /// </summary>
        /// <param name="identifier">Issue identifier</param>
        /// <returns>Issue, null if issue cannot be found</returns>
        public IIssueInfo this[string identifier]
        {
            get
            {
                // An empty string is rejected just like null, and both throw
                // ArgumentNullException. A well-formed but unknown identifier yields null instead.
                if (string.IsNullOrEmpty(identifier))
                {
                    throw new ArgumentNullException("identifier");
                }

                return _issueInfosIndexById.GetValueOrDefault(identifier);
            }
        }

        //from IDataSource
        object IDataSource.this[string identifier]
        {
            // Delegates to the typed indexer, so the same empty-string check applies here.
            get { return this[identifier]; }
        }

        //from IDataSource
        public bool TryGet(string identifier, out object result)
        {
            IIssueInfo value;
            // Unlike the indexer, this path has no empty-string check. An empty identifier is
            // simply not found, and null reaches Dictionary.TryGetValue, which throws
            // ArgumentNullException.
            bool found = _issueInfosIndexById.TryGetValue(identifier, out value);

            result = found ? value : null;
            return found;
        }
        #endregion

        #region IEnumerable<IIssueInfo> Members
        /// <summary>
        /// Returns enumerator
        /// </summary>
        /// <returns>enumerator</returns>
        public IEnumerator<IIssueInfo> GetEnumerator()
        {
            // Enumerates the live dictionary values, so changing the index during an enumeration
            // makes the enumerator throw.
            return _issueInfosIndexById.Values.GetEnumerator();
        }

        #endregion IEnumerable<IIssueInfo> members

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion IEnumerable Members

        /// <summary>
        /// Looks up the model the reference object belongs to. It then passes that model file's
        /// identifier followed by '/' to GetIdentifier, and the resulting key is matched against
        /// each issue's Entities.
        /// </summary>
        public IEnumerable<IIssueInfo> GetIssueInfos(ReferenceObject referenceObject)
        {
            var models = Search.Models;
            var modelInfo = models.GetModelInfo(referenceObject);
            var identifier = referenceObject.GetIdentifier(((Primitive)modelInfo.ModelFile).Identifier + '/');

            // The query is lazy and runs against the index as it is at enumeration time. The
            // result selector looks each matching issue up in the index and throws
            // KeyNotFoundException if that issue has no wrapper.
            var issueInfos = ConstrainInfos.SelectMany(constrainInfo => constrainInfo.Constrain.Issues.Where(issue => issue.Entities.Contains(identifier)),
                                                       (constrainInfo, issue) => _issueInfosIndexById[((Primitive)issue).Identifier]);

            return issueInfos;
        }

        #region Constrain collection changes processing

        private void OnConstrainsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            using (var perf = new PerformanceTracer("Issues.OnConstrainsCollectionChanged"))
            {
                switch (e.Action)
                {
                    // Reset reconciles the whole state. It adds infos for constraints that are not
                    // yet tracked (matched by Equals), drops infos whose constraint is gone, and
                    // then rebuilds every issue wrapper.
                    case NotifyCollectionChangedAction.Reset:
                        {
                            //Create info for new definitions
                            foreach (var definition in
                                Constrains.Where(issueType => (!ConstrainInfos.ToArray().Any(definition => definition.Constrain.Equals(issueType)))))
                            {
                                var ConstrainInfo = new ConstrainInfo(definition, Search);
                                // Dictionary.Add throws if two constraints share an identifier.
                                _constrainInfosIndexById.Add(definition.Identifier, ConstrainInfo);
                                definition.AddPropertyChangedHandler(OnConstrainPropertyChanged);
                                _constrainInfos.Add(ConstrainInfo);
                            }

                            //Remove info for removed definitions
                            var issueDefinitionInfosArray = ConstrainInfos.ToArray();
                            foreach (var constrainInfo in issueDefinitionInfosArray.Where(constrainInfo => (!Constrains.Any(issueType => issueType.Equals(constrainInfo.Constrain)))))
                            {
                                constrainInfo.Constrain.RemovePropertyChangedHandler(OnConstrainPropertyChanged);
                                _constrainInfos.Remove(constrainInfo);
                                _constrainInfosIndexById.Remove(constrainInfo.Constrain.Identifier);

                                // Disposal happens only when the info implements IDisposable.
                                var constrainInfoDisposable = constrainInfo as IDisposable;
                                if (constrainInfoDisposable != null)
                                {
                                    constrainInfoDisposable.Dispose();
                                }
                            }

                            //Update issues index
                            _issueInfosIndexById.Clear();
                            // The index was cleared, so every issue gets a fresh wrapper,
                            // including issues that did not change. A single Reset notification
                            // then replaces per-item events.
                            foreach (var constrainInfo in ConstrainInfos)
                            {
                                foreach (var issue in constrainInfo.Constrain.Issues)
                                {
                                    var issueInfo = new IssueInfo(issue, constrainInfo);
                                    // This throws if two constraints report the same issue
                                    // identifier.
                                    _issueInfosIndexById.Add(issue.Identifier, issueInfo);
                                }
                            }

                            CollectionChanged.RaiseReset(this);
                            PropertyChanged.Raise(this, "Count");
                        }
                        break;

                    default:
                        // Old items are handled before new ones, so a Replace frees its
                        // identifiers before they are added again. A Move lists the same items in
                        // both OldItems and NewItems, so those constraints are disposed and
                        // recreated with new wrappers.
                        if (e.OldItems != null)
                        {
                            // OfType keeps only Constrain instances and ignores anything else.
                            // Each lookup runs against an array copy, because the loop below
                            // removes from _constrainInfos while this lazy query is still being
                            // enumerated.
                            var removedConstrainInfos = e.OldItems.OfType<Constrain>().SelectMany(element => ConstrainInfos.ToArray().Where(constrainInfo => constrainInfo.Constrain.Equals(element)));
                            foreach (var constrainInfo in removedConstrainInfos)
                            {
                                constrainInfo.Constrain.RemovePropertyChangedHandler(OnConstrainPropertyChanged);
                                _constrainInfos.Remove(constrainInfo);
                                _constrainInfosIndexById.Remove(constrainInfo.Constrain.Identifier);

                                var constrainInfoDisposable = constrainInfo as IDisposable;
                                if (constrainInfoDisposable != null)
                                {
                                    constrainInfoDisposable.Dispose();
                                }

                                var removedIssueInfos = new List<IIssueInfo>();
                                // This reads the issues the constraint reports now. The indexer
                                // throws if any of them was never indexed.
                                foreach (var issue in constrainInfo.Constrain.Issues)
                                {
                                    removedIssueInfos.Add(_issueInfosIndexById[issue.Identifier]);
                                    _issueInfosIndexById.Remove(issue.Identifier);
                                }

                                // Removed and added notifications are raised once per constraint,
                                // each followed by its own Count notification.
                                if (removedIssueInfos.Any())
                                {
                                    CollectionChanged.RaiseItemsRemoved(this, removedIssueInfos);
                                    PropertyChanged.Raise(this, "Count");
                                }
                            }
                        }

                        if (e.NewItems != null)
                        {
                            foreach (var constrain in e.NewItems.OfType<Constrain>())
                            {
                                var ConstrainInfo = new ConstrainInfo(constrain, Search);
                                _constrainInfosIndexById.Add(constrain.Identifier, ConstrainInfo);
                                constrain.AddPropertyChangedHandler(OnConstrainPropertyChanged);
                                _constrainInfos.Add(ConstrainInfo);

                                // Count() only pre-sizes the list, and it enumerates Issues one
                                // extra time to do so.
                                var addedIssueInfos = new List<IIssueInfo>(constrain.Issues.Count());
                                foreach (var issue in constrain.Issues)
                                {
                                    var issueInfo = new IssueInfo(issue, ConstrainInfo);
                                    _issueInfosIndexById.Add(issue.Identifier, issueInfo);
                                    addedIssueInfos.Add(issueInfo);
                                }

                                if (addedIssueInfos.Any())
                                {
                                    CollectionChanged.RaiseItemsAdded(this, addedIssueInfos);
                                    PropertyChanged.Raise(this, "Count");
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reconciles the index with a constraint whose Issues property changed. It takes a set
        /// difference on Issue instances, so wrappers survive for issues present both before and
        /// after the change.
        /// </summary>
        protected virtual void OnConstrainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var constrain = sender as Constrain;
            if (constrain != null && "Issues".Equals(e.PropertyName))
            {
                using (var perf = new PerformanceTracer("Issues.OnConstrainIssuesPropertyChanged"))
                {
                    // Existing issues are selected by reference identity with the sender. They are
                    // materialized into a set before the index is modified, so the dictionary
                    // enumeration behind this is finished by then.
                    var existingIssuesSet = this.Where(issue => ReferenceEquals(issue.Issue.Constrain, constrain))
                                                .Select(issueInfo => issueInfo.Issue).ToHashSet();
                    var newIssuesSet = constrain.Issues.ToHashSet();

                    // Holds issues that were indexed before but are absent now. Example: existing
                    // {A,B} and new {B,C} give {A} here and {C} as added, while B keeps its
                    // wrapper.
                    var unchangedIssuesSet = new HashSet<Issue>(existingIssuesSet);
                    unchangedIssuesSet.ExceptWith(newIssuesSet);

                    var removedIssueInfos = new List<IIssueInfo>();
                    foreach (var issue in unchangedIssuesSet)
                    {
                        removedIssueInfos.Add(_issueInfosIndexById[issue.Identifier]);
                        _issueInfosIndexById.Remove(issue.Identifier);
                    }

                    if (removedIssueInfos.Any())
                    {
                        CollectionChanged.RaiseItemsRemoved(this, removedIssueInfos);
                    }

                    // This throws KeyNotFoundException if the sending constraint is not tracked.
                    var constrainInfo = _constrainInfosIndexById[constrain.Identifier];
                    var addedIssuesSet = new HashSet<Issue>(newIssuesSet);
                    addedIssuesSet.ExceptWith(existingIssuesSet);

                    var addedIssueInfos = new List<IIssueInfo>();
                    foreach (var issue in addedIssuesSet)
                    {
                        var issueInfo = new IssueInfo(issue, constrainInfo);
                        _issueInfosIndexById.Add(issue.Identifier, issueInfo);
                        addedIssueInfos.Add(issueInfo);
                    }

                    if (addedIssueInfos.Any())
                    {
                        CollectionChanged.RaiseItemsAdded(this, addedIssueInfos);
                    }

                    // A single Count notification is raised after both removals and additions.
                    if (addedIssueInfos.Any() || removedIssueInfos.Any())
                    {
                        PropertyChanged.Raise(this, "Count");
                    }
                }
            }
        }

        #endregion Constrain collection changes processing

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IIssueDefinitions Members

        public int Count
        {
            get { return _issueInfosIndexById.Count; }
        }

        /// <summary>
        /// NextId is one more than the largest issue Id in the index, or 1 when the index is empty.
        /// For example, Ids 3 and 7 give 8, so gaps are never reused. It is recomputed by scanning
        /// every issue on each read.
        /// </summary>
        public int NextId
        {
            get
            {
                if (this.Any() == false)
                {
                    return 1;
                }

                return this.Select(issueInfo => issueInfo.Issue.Id).Max() + 1;
            }
        }

        #endregion

        #region IIssues Members

        public IEnumerable<IConstrainInfo> ConstrainInfos
        {
            get { return _constrainInfosReadOnlyView; }
        }

        /// <summary>
        /// The value is assigned by the MEF import, and its getter is private so only this class
        /// reads it.
        /// </summary>
        [Import(typeof(IConstrains))]
        public IConstrains Constrains { private get; set; }

        [Import(typeof(ISearch))]
        public ISearch Search { private get; set; }

        #endregion
    }
}
