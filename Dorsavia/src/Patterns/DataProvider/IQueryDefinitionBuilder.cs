using Dorsavia.Types;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Interface QueryDefinitionBuilder
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public interface IQueryDefinitionBuilder<T> where T: DukeBindableObject
    {
        /// <summary>
        /// Builds the <see cref="QueryDefinition"/> for this query.
        /// </summary>
        /// <param name="dataSource">The data source for which the definition is built. 
        /// The builder may add any number of data provider and properties dependent extensions
        /// to the query definition.</param>
        /// <returns>The query definition.</returns>
        QueryDefinition<T> BuildQueryDefinition(IDataSource dataSource);

        /// <summary>
        /// Defines a filter that can be applied in query post-processing.
        /// </summary>
        /// <param name="postQueryFilter">The filter.</param>
        void AddPostQueryFilter(IPostQueryFilter<T> postQueryFilter);
    }
}
