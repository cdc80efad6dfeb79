using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Interface PostQueryFilter
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public interface IPostQueryFilter<T> where T: DukeBindableObject
    {
        /// <summary>
        /// <para>Take the given result set of type <see cref="T"/>, and return a filtered result set of type <see cref="T"/>.</para>
        /// <para>The method may also do check dependencies for all query results.</para>
        /// </summary>
        /// <param name="resultSet">The result set to filter/check.</param>
        /// <returns>The filtered/checked result set of type <see cref="T"/>.</returns>
        IList<T> Filter(IList<T> resultSet);
    }
}
