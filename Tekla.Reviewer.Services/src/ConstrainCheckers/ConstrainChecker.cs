/*
 * Routes constraint checks to whichever imported provider accepts the given criteria. Supports
 * asks every provider, and StartNew hands the work to the first provider that accepts. Both
 * overloads of StartNew end in the same dispatch; the shorter one passes CancellationToken.None.
 * Criteria no provider accepts raise NotSupportedException instead of returning an empty result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tekla.Reviewer.ConstrainCheckers;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.ConstrainCheckers
{
    [Export(typeof(IConstrainChecker))]
    public sealed class ConstrainChecker : IConstrainChecker
    {
        public bool Supports(Primitives.ConstrainCriteria criteria)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }

            // True as soon as one provider accepts, so a false result means no imported provider
            // handles this criteria.
            return ConstrainCheckers.Any(checker => checker.Supports(criteria));
        }

        public Task<ICollection<Issue>> StartNew(Primitives.ConstrainCriteria criteria, Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged)
        {
            return this.StartNew(criteria, onProgressChanged, CancellationToken.None);
        } 

        public Task<ICollection<Issue>> StartNew(Primitives.ConstrainCriteria criteria, Action<ConstrainCheckerProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            if (criteria == null)
            {
                throw new ArgumentNullException("criteria");
            }

            // The first match wins, so when several providers accept the same criteria, their
            // order in the imported sequence decides which one runs.
            var checker = ConstrainCheckers.FirstOrDefault(i => i.Supports(criteria));

            if (checker == null)
            {
                throw new NotSupportedException("Not support constrain type");
            }

            return checker.StartNew(criteria, onProgressChanged, cancellationToken);
        }

        /// <summary>
        /// Filled by MEF composition through ImportMany; both methods enumerate it, so composition
        /// must have run before either is called.
        /// </summary>
        [ImportMany(typeof(IConstrainCheckerProvider))]
        public IEnumerable<IConstrainCheckerProvider> ConstrainCheckers{ get; set; }
    }
}
