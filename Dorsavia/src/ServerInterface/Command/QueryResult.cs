using System;
using System.Collections.Generic;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Types;
using Dorsavia.ObjectModel;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A result class for a query command.
    /// </summary>
    [SerializableClass("QueryResult")]
    public class QueryResult<T> : Dorsavia.Patterns.OperationResult, IGenericSerializable where T : DukeBindableObject
    {
        /// <summary>
        /// A result code for Query or QueryResult which is missing its QueryDefinition.
        /// </summary>
        public const String ResultCodeQueryDefinitionMissing = "QueryDefinitionMissing";

        /// <summary>
        /// The type of the queried object.
        /// </summary>
        [SerializableField("queryResultObjectType")]
        private String _queryResultObjectType;
        /// <summary>
        /// The objects returned as a result of the executed query.
        /// </summary>
        [SerializableField("queryResult", SerializableFieldRelation.OneToMany)]
        private readonly IList<T> _queryResult = new List<T>(1);

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public QueryResult()
            : base()
        {
        }

        /// <summary>
        /// Create a new instance of result with the given result objects.
        /// </summary>
        /// <param name="queryResult">The result objects to set to the new instance.</param>
        public QueryResult(IList<T> queryResult)
            : this()
        {
            // The given list is used as is, not copied. Passing null leaves Result null.
            _queryResult = queryResult;
        }

        /// <summary>
        /// Create an new instance of a failure result.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <param name="errorMessage">Plain-text, human-readable error message.</param>
        /// <param name="errorTechnical">Technical error message.</param>
        public QueryResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }

        /// <summary>
        /// Gets the result objects of the query.
        /// </summary>
        public IList<T> Result
        {
            get { return _queryResult; }
        }

        /// <summary>
        /// Gets the result object type of the query.
        /// </summary>
        public String QueryResultObjectType
        {
            get { return _queryResultObjectType; }
            // The constructors leave this null, so the caller must set it.
            set { _queryResultObjectType = value; }
        }

        /// <summary>
        /// Returns the names of the classes (actually serializable class paths) which the attributes of this objects have, <b>in the order determined by declaration order of the attribute type which binds to that class</b>.
        /// </summary>
        /// <returns>Class names of generic type parameters. Returns <code>null</code>, if the object does not use generic types.</returns>
        public IList<String> GetSerializeGenericTypeArguments()
        {
            // Always returns a one-element list, even when the type name is null. The single entry
            // corresponds to the single type parameter T.
            IList<String> genericTypeParamClassPaths = new List<String>(1);
            genericTypeParamClassPaths.Add(_queryResultObjectType);

            return genericTypeParamClassPaths;
        }



    }

    /// <summary>
    /// A result class for a named query command.
    /// </summary>
    [SerializableClass("NamedQueryResult")]
    public class NamedQueryResult<T> : QueryResult<T> where T : DukeBindableObject
    {
        /// <summary>
        /// Each constructor forwards to the matching QueryResult constructor; only the serialized
        /// class name differs.
        /// </summary>
        public NamedQueryResult()
            : base()
        {
        }
        public NamedQueryResult(IList<T> queryResult)
            : base(queryResult)
        {
        }

        public NamedQueryResult(String resultCode, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
        }
    }
}
