/*
 * Drives IssueManagement's asynchronous rule check against an in-memory model checker, rule, issue
 * store and user. The tests check how the found issues are merged into the rule, and how a
 * cancelled run leaves the rule as it was. The checker reports 50 percent and then blocks on Go
 * before returning a copy of Found, so a test can hold a run open. Each test instance sets a plain
 * SynchronizationContext before building the management object, so anything posted to that context
 * runs on the thread pool instead of needing a UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Principal;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Issues;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class IssueManagementTests
    {
        /// <summary>
        /// The model checker as Tekla.Reviewer.Analysis answers: the issues of the rule, after progress reports; it
        /// waits for the test's go when asked to.
        /// </summary>
        private sealed class Checker : IModelChecker
        {
            /// <summary>
            /// Issues the next run returns. The copy is taken only after Go is set, so tests fill
            /// this before calling CheckAsync.
            /// </summary>
            public readonly List<Issue> Found = new List<Issue>();
            /// <summary>
            /// Starts set, so runs finish at once. A test resets it to hold a run between its
            /// progress report and its result.
            /// </summary>
            public readonly ManualResetEventSlim Go = new ManualResetEventSlim(true);

            /// <summary>
            /// Only clash rules are accepted; any other criteria are reported as unsupported.
            /// </summary>
            public bool Supports(ConstraintCriteria constraint) { return constraint is ClashCriteria; }

            public Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged) { return StartNew(constraint, onProgressChanged, CancellationToken.None); }

            /// <summary>
            /// Reports 50 percent with no issues, waits for Go, then throws if cancelled. A cancel
            /// made while waiting therefore ends in a cancelled task instead of the issues.
            /// </summary>
            public Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
            {
                return Task.Run(() =>
                {
                    onProgressChanged(new ModelCheckerProgressChangedEventArgs(50, new List<Issue>()));
                    Go.Wait();
                    cancellationToken.ThrowIfCancellationRequested();
                    return (IEnumerable<Issue>)Found.ToList();
                }, cancellationToken);
            }
        }

        /// <summary>
        /// The rule counts as analysing whenever its percentage is not 100. It starts at 100, so
        /// IsAnalysing reads true only while something has set a lower value.
        /// </summary>
        private sealed class Rule : IConstraintInfo
        {
            public Rule(Constraint constraint) { Constraint = constraint; ProgressPercentage = 100; }
            public bool IsAnalysing { get { return ProgressPercentage != 100; } }
            public int ProgressPercentage { get; set; }
            public Constraint Constraint { get; private set; }
            public IEnumerable<ReferenceObject> Entities { get { return Enumerable.Empty<ReferenceObject>(); } }
            public void BeginEdit() { }
            public void CancelEdit() { }
            public void EndEdit() { }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        /// <summary>
        /// Empty issue store whose NextId is always 8; the first test expects that number on its
        /// one new issue.
        /// </summary>
        private sealed class ProjectIssues : IIssues
        {
            public Issue this[string identifier] { get { return null; } }
            public int Count { get { return 0; } }
            public Constraint GetConstraint(Issue issue) { return null; }
            public int NextId { get { return 8; } }
            public IEnumerable<Issue> GetIssues(string referenceObjectIdentifier) { return Enumerable.Empty<Issue>(); }
            public IEnumerator<Issue> GetEnumerator() { return Enumerable.Empty<Issue>().GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
            public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }
        }

        /// <summary>
        /// A user with a fresh identity, no roles and no credentials.
        /// </summary>
        private sealed class User : ITeklaPrincipal
        {
            public ITeklaIdentity Identity { get { return new TeklaIdentity(); } }
            IIdentity IPrincipal.Identity { get { return Identity; } }
            public bool IsInRole(string role) { return false; }
            public System.Net.ICredentials Credentials { get { return null; } }
            public System.Net.NetworkCredential GetMyTeklaCredential() { return null; }
        }

        private static Issue Clash(int id, IssueState state, params string[] entities)
        {
            return new Clash { Id = id, State = state, Entities = entities };
        }

        private readonly Checker checker = new Checker();
        private readonly IssueManagement management;

        public IssueManagementTests()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            management = new IssueManagement { ModelChecker = checker, Issues = new ProjectIssues(), Principal = new User() };
        }

        [Fact]
        public void ARunKeepsTheIssuesFoundAgainAndNumbersTheNewOnes()
        {
            // Issue 7 (a, b) is found again as (b, a), so entity order must not matter for
            // matching. Issue 3 (c, d) is not found and must be dropped. (e, f) is new.
            var kept = Clash(7, IssueState.Pending, "a", "b");
            var rule = new Rule(new Constraint { Criteria = new ClashCriteria(), Issues = new[] { kept, Clash(3, IssueState.New, "c", "d") } });
            checker.Found.Add(Clash(0, IssueState.New, "b", "a"));
            checker.Found.Add(Clash(0, IssueState.Resolved, "e", "f"));
            var completed = 0;
            management.ConflictCheckCompletedWithSuccess += (s, e) => completed++;

            // Go is set, so the checker returns at once; the whole run must still finish within
            // ten seconds.
            Assert.True(management.CheckAsync(rule).Wait(TimeSpan.FromSeconds(10)));

            Assert.Equal(1, completed);
            Assert.False(rule.IsAnalysing);
            Assert.Equal(2, rule.Constraint.Issues.Length);
            Assert.Same(kept, rule.Constraint.Issues[0]);
            // The re-found issue keeps its Pending state, although the checker reported it as New.
            Assert.Equal(IssueState.Pending, kept.State);
            Assert.Equal(new[] { "e", "f" }, rule.Constraint.Issues[1].Entities);
            // (e, f) was reported Resolved with Id 0; it comes out New, numbered with the store's
            // NextId of 8.
            Assert.Equal(8, rule.Constraint.Issues[1].Id);
            Assert.Equal(IssueState.New, rule.Constraint.Issues[1].State);
            // LastCheckedBy must hold the operating-system user name, not anything taken from
            // User's identity.
            Assert.Equal(Environment.UserName, rule.Constraint.LastCheckedBy);
        }

        [Fact]
        public void ACancelledRunLeavesTheIssuesAsTheyWere()
        {
            var issues = new[] { Clash(1, IssueState.New, "a", "b") };
            var rule = new Rule(new Constraint { Criteria = new ClashCriteria(), Issues = issues });
            // Holds the checker after its progress report, so the cancel lands while the run is
            // still in progress.
            checker.Go.Reset();
            var completed = false;
            management.ConflictCheckCompletedWithSuccess += (s, e) => completed = true;

            var run = management.CheckAsync(rule);
            // Checked as soon as CheckAsync hands back its task, so the percentage must already be
            // below 100 by then.
            Assert.True(rule.IsAnalysing);
            // The cancel comes first and the checker is released afterwards, so the cancel is in
            // place when the checker resumes.
            management.CancelAll();
            checker.Go.Set();

            Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(completed);
            Assert.False(rule.IsAnalysing);
            // The very same array must remain: a cancelled run may not replace the rule's issues.
            Assert.Same(issues, rule.Constraint.Issues);
        }
    }
}
