/*
 * Keeps a flat index of every issue held by the constraints in an imported IConstraints
 * collection, with lookups by issue identifier, from issue to owning constraint, and from entity
 * identifier to issues. When imports are satisfied it subscribes to the constraint collection and
 * replays a Reset to seed itself. After that, changes to the collection and to each tracked
 * constraint's "Issues" property are diffed against the indexes. The indexes are updated first,
 * then add/remove collection notifications and a Count property notification are raised. AddIssues
 * and RemoveIssues write all three issue indexes together, so the indexes stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Diagnostics;
using Tekla.Reviewer.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.Services
{
    /// <summary>
    /// MEF exports this one part under both the IIssues and IDataSource contracts.
    /// </summary>
    [Export(typeof(IIssues))]
    [Export(typeof(IDataSource))]
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    public sealed class Issues : IIssues, IDataSource, IEnumerable<Issue>, System.Collections.Specialized.INotifyCollectionChanged, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Constraints whose PropertyChanged this instance is subscribed to; a Reset diffs this set
        /// against the current Constraints.
        /// </summary>
        private readonly HashSet<Constraint> _trackedConstraints = new HashSet<Constraint>();
        /// <summary>
        /// Keyed by Issue.Identifier, so Dictionary.Add throws ArgumentException if two indexed
        /// issues share an identifier.
        /// </summary>
        private readonly Dictionary<string, Issue> _issues = new Dictionary<string, Issue>();
        /// <summary>
        /// Owning constraint of each indexed issue, read by GetConstraint and scanned when a
        /// constraint's Issues change.
        /// </summary>
        private readonly Dictionary<Issue, Constraint> _issueToConstraint = new Dictionary<Issue, Constraint>();
        /// <summary>
        /// Entity identifier to the issues that reference it; RemoveIssues drops a key once its set
        /// is empty.
        /// </summary>
        private readonly Dictionary<string, HashSet<Issue>> _partIdToIssues = new Dictionary<string, HashSet<Issue>>();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        #region IPartImportsSatisfiedNotification

        /// <summary>
        /// MEF calls this after Constraints is set; subscribing before the synthetic Reset means
        /// that, with nothing tracked yet, every constraint present is added.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Constraints.AddCollectionChangedHandler(OnConstrainsCollectionChanged);
            OnConstrainsCollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The setter is public so MEF can inject the value; the getter is private.
        /// </summary>
        [Import(typeof (IConstraints))]
        public IConstraints Constraints { private get; set; }

        #endregion IPartImportsSatisfiedNotification

        #region IIssues

        public Issue this[string identifier]
        {
            get
            {
                // An empty string also throws ArgumentNullException; any other identifier is
                // looked up without throwing when it is missing.
                if (string.IsNullOrEmpty(identifier))
                {
                    throw new ArgumentNullException("identifier");
                }

                return _issues.GetValueOrDefault(identifier);
            }
        }

        object IDataSource.this[string identifier]
        {
            get { return this[identifier]; }
        }

        /// <summary>
        /// No null guard here, so a null identifier makes Dictionary.TryGetValue throw
        /// ArgumentNullException; on a miss, result is null.
        /// </summary>
        public bool TryGet(string identifier, out object result)
        {
            Issue issue;
            var success = _issues.TryGetValue(identifier, out issue);

            result = success ? issue : null;
            return success;
        }

        #endregion

        #region IEnumerable<Issue>

        /// <summary>
        /// Enumerates the live dictionary values, so a change to the indexes during enumeration
        /// makes the enumerator throw.
        /// </summary>
        public IEnumerator<Issue> GetEnumerator()
        {
            return _issues.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public IEnumerable<Issue> GetIssues(string referenceObjectIdentifier)
        {
            if (referenceObjectIdentifier == null)
            {
                throw new ArgumentNullException("referenceObjectIdentifier");
            }

            HashSet<Issue> issues;
            if (_partIdToIssues.TryGetValue(referenceObjectIdentifier, out issues) == false)
            {
                return Enumerable.Empty<Issue>();
            }

            // Returns the internal set itself rather than a copy, so later index updates show
            // through it.
            return issues;
        }

        public Constraint GetConstraint(Issue issue)
        {
            // Throws KeyNotFoundException for an issue that is not indexed.
            return _issueToConstraint[issue];
        }

        public int Count
        {
            get { return _issues.Count; }
        }

        public int NextId
        {
            get
            {
                // With no issues it returns 1; otherwise it scans all Ids each call, e.g. Ids 3
                // and 7 give 8.
                if (_issues.Any() == false)
                {
                    return 1;
                }

                return _issues.Values.Select(issue => issue.Id).Max() + 1;
            }
        }

        #region Event Handlers

        private void OnConstrainsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            using (new PerformanceTracer("Issues.OnConstrainsCollectionChanged"))
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:

                        // Constraints that were dropped are handled before new ones, so
                        // identifiers freed by removed issues can be reused by added ones.
                        var removed = _trackedConstraints.Except(Constraints).ToArray();
                        foreach (var constraint in removed)
                        {
                            RemoveTrackedConstraint(constraint);
                            // Removal uses each constraint's current Issues, not the issues
                            // indexed for it earlier.
                            RemoveIssues(constraint.Issues);
                        }

                        var added = Constraints.Except(_trackedConstraints).ToArray();
                        foreach (var constraint in added)
                        {
                            AddTrackedConstraint(constraint);
                            AddIssues(constraint, constraint.Issues);
                        }

                        // These lists re-enumerate each constraint's Issues after the indexes are
                        // already updated; they are only used for notifications.
                        var issuesToRemove = removed.SelectMany(c => c.Issues).ToList();
                        var issuesToAdd = added.SelectMany(c => c.Issues).ToList();

                        if (issuesToRemove.Any() || issuesToAdd.Any())
                        {
                            if (issuesToRemove.Any())
                            {
                                CollectionChanged.RaiseItemsRemoved(this, issuesToRemove);
                            }

                            if (issuesToAdd.Any())
                            {
                                CollectionChanged.RaiseItemsAdded(this, issuesToAdd);
                            }

                            // A single Count notification follows both collection events.
                            PropertyChanged.Raise(_ => Count);
                        }

                        break;

                    default:

                        // Every non-Reset action goes here, including Replace and Move; old items
                        // are unindexed before new items are added, so a replaced constraint frees
                        // its issue identifiers first.
                        if (e.OldItems != null)
                        {
                            // OfType is lazy, so this query is enumerated again when the issues
                            // are collected below.
                            var constraintsRemoved = e.OldItems.OfType<Constraint>();
                            foreach (var constraint in constraintsRemoved)
                            {
                                RemoveTrackedConstraint(constraint);
                            }

                            var issuesRemoved = constraintsRemoved.SelectMany(c => c.Issues).ToList();
                            if (issuesRemoved.Any())
                            {
                                // Unlike the Reset branch, index removal happens here, after the
                                // handler is detached.
                                RemoveIssues(issuesRemoved);
                                CollectionChanged.RaiseItemsRemoved(this, issuesRemoved);
                                PropertyChanged.Raise(_ => Count);
                            }
                        }

                        if (e.NewItems != null)
                        {
                            var constraintsAdded = e.NewItems.OfType<Constraint>();
                            foreach (var constraint in constraintsAdded)
                            {
                                AddTrackedConstraint(constraint);
                                AddIssues(constraint, constraint.Issues);
                            }

                            var issuesAdded = constraintsAdded.SelectMany(c => c.Issues).ToList();
                            if (issuesAdded.Any())
                            {
                                CollectionChanged.RaiseItemsAdded(this, issuesAdded);
                                PropertyChanged.Raise(_ => Count);
                            }
                        }

                        break;
                }
            }
        }

        #endregion Event Handlers

        #region Constraint Changes

        private void AddTrackedConstraint(Constraint constraint)
        {
            constraint.AddPropertyChangedHandler(OnConstraintPropertyChanged);
            _trackedConstraints.Add(constraint);
        }

        private void RemoveTrackedConstraint(Constraint constraint)
        {
            constraint.RemovePropertyChangedHandler(OnConstraintPropertyChanged);
            _trackedConstraints.Remove(constraint);
        }

        private void OnConstraintPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var constraint = sender as Constraint;

            // Only changes to "Issues" raised by a Constraint sender are handled; other properties
            // are ignored.
            if (constraint != null && "Issues".Equals(e.PropertyName))
            {
                OnConstraintIssuesPropertyChanged(constraint);
            }
        }

        private void OnConstraintIssuesPropertyChanged(Constraint constraint)
        {
            using (new PerformanceTracer("Issues.OnConstraintIssuesPropertyChanged"))
            {
                // Issues already indexed for this constraint are found by comparing constraint
                // Identifier values across every indexed issue, not by instance.
                var associatedIssues =
                    _issueToConstraint.Keys
                        .Where(issue => object.Equals(_issueToConstraint[issue].Identifier, constraint.Identifier))
                        .ToHashSet();

                var constraintIssues = constraint.Issues.ToHashSet();

                // Removed is old minus current and added is current minus old, e.g. old {a,b} and
                // current {b,c} remove a and add c.
                var removedIssues = associatedIssues.ToHashSet();
                removedIssues.ExceptWith(constraintIssues);

                if (removedIssues.Any())
                {
                    RemoveIssues(removedIssues);
                    CollectionChanged.RaiseItemsRemoved(this, removedIssues.ToList());
                }

                var addedIssues = constraintIssues.ToHashSet();
                addedIssues.ExceptWith(associatedIssues);

                if (addedIssues.Any())
                {
                    AddIssues(constraint, addedIssues);
                    CollectionChanged.RaiseItemsAdded(this, addedIssues.ToList());
                }

                // Count is announced once, and only if something changed.
                if (addedIssues.Any() || removedIssues.Any())
                {
                    PropertyChanged.Raise(_ => Count);
                }
            }
        }

        private void AddIssues(Constraint constraint, IEnumerable<Issue> issues)
        {
            foreach (var issue in issues)
            {
                foreach (var entity in issue.Entities)
                {
                    // GetOrAdd creates the entity's set on first use; one issue may appear under
                    // several entities.
                    _partIdToIssues.GetOrAdd(entity).Add(issue);
                }

                _issues.Add(issue.Identifier, issue);
                _issueToConstraint.Add(issue, constraint);
            }
        }

        private void RemoveIssues(IEnumerable<Issue> issues)
        {
            foreach (var issue in issues)
            {
                foreach (var entity in issue.Entities)
                {
                    // GetOrAdd is used here too; an empty set it creates for an unknown entity is
                    // removed again by the check below.
                    var issuesForPart = _partIdToIssues.GetOrAdd(entity);
                    issuesForPart.Remove(issue);

                    if (issuesForPart.Any() == false)
                    {
                        _partIdToIssues.Remove(entity);
                    }
                }

                _issues.Remove(issue.Identifier);
                _issueToConstraint.Remove(issue);
            }
        }

        #endregion Constraint Changes
    }
}
