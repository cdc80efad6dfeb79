using System.Collections.Generic;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Interface for item searching.
    /// </summary>
    public interface ISearch
    {
        /// <summary>
        /// Verifies whether the object satisfies specified search query.
        /// <para>
        /// The object accessed through an accessor that queries all parsed terms and direct properties, 
        /// such as <see cref="IModels"/>.
        /// </para>
        /// </summary>
        /// <param name="query">Query to match.</param>
        /// <param name="obj">Object to test.</param>
        /// <returns><c>True</c> if satisfies; otherwise, <c>False</c>.</returns>
        bool Match(IEnumerable<SearchTerm> query, object obj);

        /// <summary>
        /// Gets the models accessor.
        /// </summary>
        IModels Models { get; }        
    }    
}
