/*
 * Runs a rule's clash check on the model checker, reports progress into the rule's info object,
 * and on success merges the found issues into the rule. Each running check has a cancellation
 * source, kept under its rule info until the continuation removes it, so Cancel and CancelAll can
 * stop checks. The continuation runs in the calling context and merges only when the check
 * completed and was not cancelled. Merge matches found issues to previous ones with IssueComparer,
 * keeps the previous instance, and numbers the rest from the store's next id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Diagnostics;
using Tekla.Principal;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Issues
{
    /// <summary>
    /// Runs the clash check of a rule through the model checker and keeps the rule's issues: an
    /// issue found again keeps its number, state and comments, a new one is numbered on.
    /// </summary>
    [Export(typeof(IssueManagement))]
    public sealed class IssueManagement
    {
        private readonly Dictionary<IConstraintInfo, CancellationTokenSource> _running = new Dictionary<IConstraintInfo, CancellationTokenSource>();

        [Import(typeof(IModelChecker))]
        public IModelChecker ModelChecker { private get; set; }

        [Import(typeof(Tekla.Reviewer.IIssues))]
        public Tekla.Reviewer.IIssues Issues { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { private get; set; }

        public event EventHandler<EventArgs<IConstraintInfo>> ConflictCheckStarted;

        public event EventHandler<EventArgs<IConstraintInfo>> ConflictCheckCompletedWithSuccess;

        [CommandHandler("Constrain.Check", typeof(IConstraintInfo))]
        public void Check(IConstraintInfo constraint)
        {
            CheckAsync(constraint);
        }

        /// <summary>
        /// Starts the check of the rule; a rule under analysis or one no checker supports is left
        /// alone (the task is then complete at once).
        /// </summary>
        public Task CheckAsync(IConstraintInfo constraint)
        {
            // A rule that is already analysing, has no criteria, or has criteria the checker does
            // not support gets an already completed task, and no events are raised.
            if (constraint == null || constraint.IsAnalysing || constraint.Constraint.Criteria == null || !ModelChecker.Supports(constraint.Constraint.Criteria))
                return Task.FromResult(0);

            var cancellation = new CancellationTokenSource();
            // The indexer replaces any earlier source stored for the same rule info.
            _running[constraint] = cancellation;
            constraint.ProgressPercentage = 0;
            ConflictCheckStarted.Raise(this, new EventArgs<IConstraintInfo>(constraint));

            // Checker progress is capped at 99, so 100 is reported only once the continuation
            // runs.
            return ModelChecker.StartNew(constraint.Constraint.Criteria, e => constraint.ProgressPercentage = Math.Min(99, e.ProgressPercentage), cancellation.Token)
                .ContinueInCurrentContext(t =>
                {
                    _running.Remove(constraint);
                    // Set to 100 on every outcome, including failure and cancellation.
                    constraint.ProgressPercentage = 100;
                    if (t.IsFaulted)
                        DebugOutput.WriteLine(this, "Clash check failed: {0}", t.Exception);
                    // A failed or cancelled check leaves the rule's issues as they were; so does a
                    // check that finished but was cancelled before this ran.
                    if (t.Status != TaskStatus.RanToCompletion || cancellation.IsCancellationRequested)
                        return;

                    Merge(constraint.Constraint, t.Result);
                    ConflictCheckCompletedWithSuccess.Raise(this, new EventArgs<IConstraintInfo>(constraint));
                });
        }

        [CommandHandler("Constrain.CancelCheck", typeof(IConstraintInfo))]
        public void Cancel(IConstraintInfo constraint)
        {
            CancellationTokenSource cancellation;
            if (constraint != null && _running.TryGetValue(constraint, out cancellation))
                cancellation.Cancel();
        }

        public void CancelAll()
        {
            foreach (var cancellation in _running.Values.ToArray())
                cancellation.Cancel();
        }

        private void Merge(Constraint constraint, IEnumerable<Issue> found)
        {
            var comparer = new IssueComparer();
            var previous = new Dictionary<Issue, Issue>(comparer);
            // Previous issues that the comparer finds equal are skipped, so the first of them is
            // the one kept.
            foreach (var issue in constraint.Issues.Where(issue => !previous.ContainsKey(issue)))
                previous.Add(issue, issue);
            // Example: with NextId 15 and two found issues that match nothing, they get ids 15 and
            // 16.
            var nextId = Issues.NextId;
            var issues = new List<Issue>();
            foreach (var issue in found)
            {
                Issue existing;
                if (previous.TryGetValue(issue, out existing))
                {
                    issues.Add(existing);
                    // Removing the match means a later found issue equal to it is treated as new
                    // rather than reusing the same instance.
                    previous.Remove(issue);
                }
                else
                {
                    issue.Id = nextId++;
                    issue.State = IssueState.New;
                    issues.Add(issue);
                }
            }

            // Previous issues that were not found again are dropped from the rule.
            constraint.Issues = issues.ToArray();
            // Stamped with the current user's identifier and the UTC time; Modified is called
            // last, after every field is set.
            constraint.LastCheckedBy = Principal.Identity.Identifier;
            constraint.LastCheckedOn = DateTime.UtcNow;
            constraint.Modified();
        }
    }
}
