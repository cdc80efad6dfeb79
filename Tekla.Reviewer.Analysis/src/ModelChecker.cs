namespace Tekla.Reviewer.Analysis
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Model checker implementation.
    /// </summary>
    [Export(typeof(IModelChecker))]
    internal sealed class ModelChecker : IModelChecker
    {
        /// <summary>
        /// Gets or sets the constraint checkers.
        /// </summary>
        [ImportMany(typeof(IModelCheckerProvider))]
        public IEnumerable<IModelCheckerProvider> ConstraintCheckers
        {
            private get;
            set;
        }

        /// <summary>
        /// Determines whether checker supports specified constraint.
        /// </summary>
        /// <param name="constraint">Constraint which shall be checked.</param>
        /// <returns>Returns <c>true</c> if checker supports specified constraint, <c>false</c> otherwise.</returns>
        public bool Supports(ConstraintCriteria constraint)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            // True when at least one imported provider accepts the constraint; with no providers
            // imported this is false.
            return this.ConstraintCheckers.Any(checker => checker.Supports(constraint));
        }

        /// <summary>
        /// Starts new analyzis.
        /// </summary>
        /// <param name="constraint">Constraint which shall be checked as a background process.</param>
        /// <param name="onProgressChanged">Action which will be performed on progress changed.</param>
        /// <returns>Returns background task which performs specified checking process.</returns>
        public Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged)
        {
            // Convenience overload that passes CancellationToken.None, so the check cannot be
            // cancelled through a token.
            return this.StartNew(constraint, onProgressChanged, CancellationToken.None);
        }

        /// <summary>
        /// Starts new analyzis.
        /// </summary>
        /// <param name="constraint">Constraint which shall be checked as a background process.</param>
        /// <param name="onProgressChanged">Action which will be performed on progress changed.</param>
        /// <param name="cancellationToken">Cancellation token to cancel background process.</param>
        /// <returns>Returns background task which performs specified checking process.</returns>
        public Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            // If several providers support the constraint, the first one in the imported sequence
            // handles it. Supports is evaluated again here rather than reusing an earlier Supports
            // call.
            var checker = this.ConstraintCheckers.FirstOrDefault(i => i.Supports(constraint));
            if (checker == null)
            {
                // Callers should check Supports first; an unsupported constraint is an exception
                // here, not a faulted task.
                throw new NotSupportedException("Not supported constraint type");
            }
            
            // The provider's task is returned unchanged, so cancellation and completion come only
            // from the provider.
            return checker.StartNew(constraint, onProgressChanged, cancellationToken);
        }
    }
}
