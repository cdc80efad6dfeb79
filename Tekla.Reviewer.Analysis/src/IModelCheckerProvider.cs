namespace Tekla.Reviewer.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Provides methods to run clashes or other type of model checking job.
    /// </summary>
    public interface IModelCheckerProvider
    {
        /// <summary>
        /// Returns if the current model checker provider supports the specified constraint.
        /// </summary>
        /// <param name="constraint">A constraint to check.</param>
        /// <returns>True if the current model checker provider supports the constraint check; False otherwise.</returns>
        bool Supports(ConstraintCriteria constraint);

        /// <summary>
        /// Runs the job asynchronously for the specified constraint.
        /// </summary>
        /// <param name="constraint">A constraint under verification.</param>
        /// <param name="onProgressChanged">A callback delegate to notify the job's progress.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>An asynchronous checking task.</returns> 
        Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken);
    }
}
