using System.Collections;
using Dorsavia.Patterns.DataProvider;
using Dorsavia.Types;

namespace Dorsavia.Binding.Sql
{
    /// <summary>
    /// A query definition run on a JDBC data source: an SQL text (or null for a query the server
    /// knows by name) with its bound parameters and an optional result page.
    /// </summary>
    [SerializableClass("JdbcQueryDefinition")]
    public class JdbcQueryDefinition<T> : QueryDefinition<T> where T : DukeBindableObject
    {
        [SerializableField("query", 4096)]
        private string _query;

        [SerializableField("parameters", SerializableFieldRelation.OneToMany)]
        private IList _parameters;

        [SerializableField("startIndex")]
        private int? _startIndex;

        [SerializableField("rangeSize")]
        private int? _rangeSize;

        public JdbcQueryDefinition()
        {
        }

        public JdbcQueryDefinition(string query, IList parameters)
        {
            _query = query;
            _parameters = parameters;
        }

        /// <summary>
        /// Counts the rows of this query with the same parameters; a named query (null text) stays named.
        /// </summary>
        public override QueryDefinition<ObjectCount> GetObjectCountQueryDefinitionForAllObjectsInQuerySet()
        {
            return new JdbcQueryDefinition<ObjectCount>(_query == null ? null : "SELECT COUNT(*) FROM (" + _query + ") q", _parameters);
        }

        public override void SetStartIndex(int? startIndex)
        {
            _startIndex = startIndex;
        }

        public override void SetRangeSize(int? range)
        {
            _rangeSize = range;
        }
    }

    /// <summary>
    /// Base of the builders that make a JDBC query definition for a type and its included relations.
    /// </summary>
    public abstract class AbstractRecursiveJdbcQueryDefinitionBuilder<T> : IRecursiveQueryDefinitionBuilder<T> where T : DukeBindableObject
    {
        private readonly System.Collections.Generic.List<IPostQueryFilter<T>> _postQueryFilters = new System.Collections.Generic.List<IPostQueryFilter<T>>();

        public long IncludeInformation { get; set; }

        public virtual QueryDefinition<T> BuildQueryDefinition(IDataSource dataSource)
        {
            var definition = new JdbcQueryDefinition<T>(null, null);
            definition.SetPostQueryFilters(_postQueryFilters);
            return definition;
        }

        public void AddPostQueryFilter(IPostQueryFilter<T> postQueryFilter)
        {
            _postQueryFilters.Add(postQueryFilter);
        }
    }
}
