using System;
using System.Text;
using Dorsavia.Types;
using System.Collections.Generic;
using Dorsavia.ObjectModel;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Abstract base class for query definitions. The basic idea behind QueryDefinitions is to abstract low level database
    /// queries by wrapping them into QueryDefinition objects, which are serializable. The main reason for doing this is to allow
    /// remote access to data from *all layers of a distributed n-tier system. Though the interfaces may well describe internally
    /// remote queries, the main intent of QueryDefinition based data sources is to allow explicit specification of which data
    /// should be accessed, rather than do internal implicit decisions about "what data would the client possibly be interested
    /// in".
    /// 
    /// A more "abstract object-oriented" definition for a query definition is that it is a remotely callable datasource interface.
    /// 
    /// The definition of a query is adopted here from relational databases. However, additional "query sets" are considered to
    /// exist in object oriented data sources, which adds some additional meaning to the definition and implementation of query
    /// definitions. Currently, only implemented query set (and all that is needed by the default Dorsavia data layer) is the one
    /// characterized by "no operation" or identity, in which the whole data set is returned and possibly returned one by one.
    /// </summary>
    abstract public class QueryDefinition<T> : IDukeSerializableObject where T : DukeBindableObject
    {
        public QueryDefinition()
        {
            //NOP
        }

        #region Dorsavia.Types.IDukeSerializableObject interface methods 
        private Guid? _id;
        public Guid? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private IDukeSerializableObject _parent;
        public IDukeSerializableObject ParentObject
        {
            get { return _parent; }
            set { _parent = value; }
        }
        #endregion

        #region System.Object excess and overridden methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            this.ToString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends only a fixed label; no query state is written.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.Append("Binding: ");
        }
        #endregion

        #region "Database operations" methods
        /// <summary>
        /// Gets the data source query that can execute the query specified by this instance. This base implementation
        /// returns null.
        /// </summary>
        public IDataSourceQuery<T> GetDataSourceReader()
        {
            // Callers must handle null, since this base always returns it.
            return null;
        }

        /// <summary>
        /// Sets the data source query to associate with this definition. This base implementation ignores the given query.
        /// </summary>
        /// <param name="dataSourceReader"></param>
        public void SetDataSourceReader(IDataSourceQuery<T> dataSourceReader)
        {
            //dispatch to default implementation of "just do nothing"
        }
        #endregion

        #region Table joins and other "query inclusions"
        /// <summary>
        /// Derived definitions return a companion query that counts every object in the query set,
        /// independent of any paging.
        /// </summary>
        public abstract QueryDefinition<ObjectCount> GetObjectCountQueryDefinitionForAllObjectsInQuerySet();

        private IDictionary<string, QueryDefinition<DukeBindableObject>> _childQueryDefinitions;
        /// <summary>
        /// Null until SetChildQueryDefinitions is called; the stored dictionary is the caller's
        /// instance, not a copy.
        /// </summary>
        public IDictionary<string, QueryDefinition<DukeBindableObject>> GetChildQueryDefinitions()
        {
            return _childQueryDefinitions;
        }

        public void SetChildQueryDefinitions(IDictionary<string, QueryDefinition<DukeBindableObject>> childQueryDefinitions)
        {
            _childQueryDefinitions = childQueryDefinitions;
        }
        #endregion

        #region Post-query operations using post-query filters  
        private IList<IPostQueryFilter<T>> _postQueryFilters;

        public void AddPostQueryFilter(IPostQueryFilter<T> postQueryFilter)
        {
            if (_postQueryFilters == null)
            {
                _postQueryFilters = new List<IPostQueryFilter<T>>();
            }
            _postQueryFilters.Add(postQueryFilter);
        }

        /// <summary>
        /// Filters run in the order they were added, each receiving the previous filter's output. A
        /// null or empty input is returned as is without calling any filter.
        /// </summary>
        public IList<T> RunPostQueryFilters(IList<T> resultSetForFiltering)
        {
            IList<T> filteredSet = resultSetForFiltering;
            if ((resultSetForFiltering != null) && (resultSetForFiltering.Count > 0))
            {
                if ((_postQueryFilters != null) && (_postQueryFilters.Count > 0))
                {
                    for (int i = 0; i < _postQueryFilters.Count; i++)
                    {
                        filteredSet = _postQueryFilters[i].Filter(filteredSet);
                    }
                }
            }
            return filteredSet;
        }

        /// <summary>
        /// The given filters are copied into an internal list, so later changes to the argument do
        /// not affect this definition; null removes all filters.
        /// </summary>
        public void SetPostQueryFilters(IList<IPostQueryFilter<T>> postQueryFilters)
        {
            if (postQueryFilters != null)
            {
                if (_postQueryFilters == null)
                {
                    _postQueryFilters = new List<IPostQueryFilter<T>>();
                }
                _postQueryFilters.Clear();
                foreach (IPostQueryFilter<T> filter in postQueryFilters)
                {
                    _postQueryFilters.Add(filter);
                }
            }
            else
            {
                _postQueryFilters = null;
            }
        }
        #endregion

        #region Limiting returned data set in result page ranges
        /// <summary>
        /// Null is accepted, which leaves the start of the page to the implementation.
        /// </summary>
        public abstract void SetStartIndex(int? startIndex);

        public abstract void SetRangeSize(int? range);
        #endregion
    }
}
