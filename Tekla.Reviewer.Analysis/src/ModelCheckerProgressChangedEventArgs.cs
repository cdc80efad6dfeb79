namespace Tekla.Reviewer.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Delegates model checking progress reports.
    /// </summary>
    public class ModelCheckerProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// No issues (alias for empty checking process).
        /// </summary>
        private static readonly ICollection<Issue> EmptyIssuesCollection = new List<Issue>();

        /// <summary>
        /// The progress changed event delegator for checking start.
        /// </summary>
        public static readonly ModelCheckerProgressChangedEventArgs Started = new ModelCheckerProgressChangedEventArgs(0, EmptyIssuesCollection);

        /// <summary>
        /// The progress changed event delegator for checking finish with no issues.
        /// </summary>
        public static readonly ModelCheckerProgressChangedEventArgs FinishedEmpty = new ModelCheckerProgressChangedEventArgs(100, EmptyIssuesCollection);

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelCheckerProgressChangedEventArgs"/> class.
        /// </summary>
        /// <param name="progressPercentage">The progress percentage.</param>
        /// <param name="issues">The issues found so far.</param>
        public ModelCheckerProgressChangedEventArgs(int progressPercentage, ICollection<Issue> issues)
            : base(progressPercentage, issues)
        {
            // The base constructor has already run, so this check comes after issues is stored as
            // UserState.
            if (issues == null)
            {
                throw new ArgumentNullException("issues");
            }
        }

        /// <summary>
        /// Gets issues list.
        /// </summary>
        public ICollection<Issue> Issues
        {
            get
            {
                // The cast holds because the only constructor stores an ICollection<Issue> as
                // UserState.
                return (ICollection<Issue>)this.UserState;
            }
        }
    }
}
