using System.Collections.Generic;
using System.Threading.Tasks;
using Tekla.Reviewer.Primitives;
using System.Threading;

namespace Tekla.Reviewer.ConstrainCheckers
{
    /// <summary>
    /// Interface for analysing models on <see cref="ConstrainCriteria"/> constrains.
    /// </summary>
    public interface IConstrainChecker
    {
        /// <summary>
        /// Determines whether this instance supports specified constrain.
        /// </summary>
        /// <param name="criteria">The constrain.</param>
        /// <returns><c>True</c> if the criteria is supported; otherwise, <c>false</c>.</returns>
        bool Supports(ConstrainCriteria criteria);
        
        /// <summary>
        /// Starts constrain analyzing asynchronously.
        /// </summary>
        /// <param name="criteria">The constrain criteria.</param>
        /// <param name="onProgressChanged">The callback for progress in the constrain analyzing.</param>
        /// <returns>The <see cref="System.Threading.Tasks.Task{TInstance}"/> object that analyze the constrain.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the constrain is null.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when this instance cannot check the constrain.</exception>
        Task<ICollection<Issue>> StartNew(ConstrainCriteria criteria, 
            System.Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged);

        /// <summary>
        /// Starts constrain analyzing asynchronously.
        /// </summary>
        /// <param name="criteria">The constrain criteria.</param>
        /// <param name="onProgressChanged">The callback for progress in the constrain analyzing.</param>
        /// <param name="cancellationToken">Token to cancel constains anlyzing process.</param>
        /// <returns>The <see cref="System.Threading.Tasks.Task{TInstance}"/> object that analyze the constrain.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the constrain is null.</exception>
        /// <exception cref="System.InvalidOperationException">Thrown when this instance cannot check the constrain.</exception>
        Task<ICollection<Issue>> StartNew(ConstrainCriteria criteria, 
            System.Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged,
            CancellationToken cancellationToken);
    }
}
