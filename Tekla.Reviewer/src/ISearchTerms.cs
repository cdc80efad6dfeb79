using System.Collections.Generic;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides attribution terms for <see cref="ISearch"/> query-based searching.
    /// </summary>
    public interface ISearchTerms
    {
        /// <summary>
        /// Verifies whether the object satisfies search query.
        /// </summary>
        /// <param name="obj">Object to test.</param>
        /// <returns><c>True</c> if satisfies; otherwise, <c>False</c>.</returns>
        bool Match(object obj);

        /// <summary>
        /// Gets the terms collection contained by query.
        /// </summary>
        ICollection<Tekla.Reviewer.Primitives.SearchTerm> Terms { get; }
    }
}
