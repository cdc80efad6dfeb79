using System.Collections.Generic;
using System.Linq;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A link library searchable from either end. Leaving type null matches links of any type,
    /// while a given type narrows the match to that type.
    /// </summary>
    public interface ILinks : ILibrary<Link>
    {
        /// <summary>
        /// Gets all links that point at the specified target.
        /// </summary>
        /// <param name="target">The target to search for.</param>
        /// <param name="type">If specified, links will additionaly be searched by link type as well.</param>
        /// <returns>The links.</returns>
        IEnumerable<Link> OfTarget(string target, string type = null);

        /// <summary>
        /// Gets all links that originate from the specified source.
        /// </summary>
        /// <param name="type">If specified, return links will additionaly be searched by link type as well.</param>
        /// <param name="source">The source to search for.</param>
        /// <returns>The links.</returns>
        IEnumerable<Link> OfSource(string source, string type = null);
    }
}
