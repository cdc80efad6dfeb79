using System.Collections.Generic;
using System.Threading.Tasks;
using Tekla.Reviewer.Primitives;
using System.Threading;

namespace Tekla.Reviewer.ConstrainCheckers
{
    /// <summary>
    /// Provides instances of <see cref="IConstrainChecker"/> implementation for issues verification.
    /// </summary>
    public interface IConstrainCheckerProvider
    {
        /// <summary>
        /// Determines whether this checker can process the specified issue.
        /// </summary>
        /// <param name="criteria">The issue to process.</param>
        /// <returns><c>True</c> if this instance can process the specified issue; otherwise, <c>false</c>.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when specified criteria is null.</exception>
        bool Supports(ConstrainCriteria criteria);

        /// <summary>
        /// Starts constrain analyzing asynchronously.
        /// </summary>
        /// <param name="criteria">The constrain criteria.</param>
        /// <param name="onProgressChanged">The callback for progress in the constrain analyzing.</param>
        /// <param name="cancellationToken">Token to cancel constains anlyzing process.</param>
        /// <returns>The <see cref="System.Threading.Tasks.Task{TInstance}"/> object that analyze the constrain.</returns>
        Task<ICollection<Issue>> StartNew(ConstrainCriteria criteria, 
            System.Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged, 
            CancellationToken cancellationToken);
    }
}
