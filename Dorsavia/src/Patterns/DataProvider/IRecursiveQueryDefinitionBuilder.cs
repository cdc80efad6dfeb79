using Dorsavia.Diagnostics;
using Dorsavia.Types;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Extends <see cref="IQueryDefinitionBuilder{T}"/> with include option flags.
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public interface IRecursiveQueryDefinitionBuilder<T>: IQueryDefinitionBuilder<T> where T: DukeBindableObject
    {
        /// <summary>
        /// The include option flags.
        /// </summary>
        long IncludeInformation { get; set; }
    }
}
