using System;
using System.Collections.Generic;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ConstrainCheckers
{
    /// <summary>
    /// The event argument for progress in the constrain analysis.
    /// </summary>
    public class ConstrainCheckerProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
    {  
        /// <summary>
        /// The event argument constructor.
        /// </summary>
        /// <param name="progressPercentage">The percentage of the completed constrain analysis.</param>
        /// <param name="issues">Issue were occurred within the constrain analysis.</param>
        public ConstrainCheckerProgressChangedEventArgs(int progressPercentage, ICollection<Issue> issues) 
            : base(progressPercentage, issues)
        {
            // This check runs after the base constructor has already stored issues as UserState;
            // it rejects null so the Issues cast never returns null.
            if (issues == null)
            {
                throw new ArgumentNullException("issues");
            }
        }

        /// <summary>
        /// The collection of issues.
        /// </summary>
        public ICollection<Issue> Issues
        {
            // UserState holds the issue collection passed in the constructor; the cast always
            // succeeds for instances built by this constructor.
            get { return (ICollection<Issue>)UserState; }
        }

        /// <summary>
        /// Empty collection of issues.
        /// </summary>
        private static readonly ICollection<Issue> EmptyIssuesCollection = new List<Issue>();

        /// <summary>
        /// <see cref="ConstrainCheckerProgressChangedEventArgs"/> event argument that indicates the start of the constrain analysis.
        /// </summary>
        public static readonly ConstrainCheckerProgressChangedEventArgs Started = 
            new ConstrainCheckerProgressChangedEventArgs(0, EmptyIssuesCollection);

        /// <summary>
        /// <see cref="ConstrainCheckerProgressChangedEventArgs"/> argument that indicates the completed constrain analysis.
        /// </summary>
        public static readonly ConstrainCheckerProgressChangedEventArgs FinishedEmpty =
            new ConstrainCheckerProgressChangedEventArgs(100, EmptyIssuesCollection);
    }
}
