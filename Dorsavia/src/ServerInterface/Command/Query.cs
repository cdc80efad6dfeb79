using System;
using System.Collections.Generic;
using System.Reflection;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Patterns.DataProvider;
using Dorsavia.Security;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command for querying data.
    /// </summary>
    [SerializableClass("Query")]
    public class Query<T> : Dorsavia.Commands.Command where T : DukeBindableObject
    {
        /// <summary>
        /// The type of the queried object.
        /// </summary>
        [SerializableField("queryObjectType")]
        private String _queryObjectType;
        /// <summary>
        /// The {@code QueryDefinition} of this query.
        /// </summary>
        [SerializableField("queryDefinition", SerializableFieldRelation.OneToOne)]
        private readonly IList<QueryDefinition<T>> _queryDefinition = new List<QueryDefinition<T>>(1);
        

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public Query()
            : base()
        {
        }

        /// <summary>
        /// Gets/Sets the underlying {@code QueryDefinition}.
        /// </summary>
        public QueryDefinition<T> QueryDefinition
        {
            // The definition is kept in a list of at most one element for the serializer.
            get {
                QueryDefinition<T> result = null;

                if ((_queryDefinition != null) && (_queryDefinition.Count > 0))
                {
                    result = _queryDefinition[0];
                }

                return result;
            }
            set {
                if (_queryDefinition != null)
                {
                    _queryDefinition.Clear();
                    if (value != null)
                    {
                        _queryDefinition.Add(value);
                        // The queried type name is taken from T, not from the definition, and is
                        // written only when a non-null definition is stored. Assigning null
                        // empties the list but keeps the previous name.
                        _queryObjectType = this.GetQueryObjectTypeName(typeof(T));
                    }
                }
            }
        }


        /// <summary>
        /// Returns name of a Query object class.
        /// </summary>
        /// <param name="type">The Query object class for which to fetch name.</param>
        /// <returns>The name.</returns>
        private String GetQueryObjectTypeName(Type type)
        {
            String name = null;

            String typeName = null;
            // Because inherit is false, only an attribute declared on the type itself counts. A
            // missing attribute or a null Name falls back to the CLR type name, for example
            // "Account" for a class named Account.
            Object[] objs = type.GetCustomAttributes(typeof(Dorsavia.Types.SerializableClassAttribute), false);
            if (objs.Length > 0)
            {
                Dorsavia.Types.SerializableClassAttribute attribute = objs[0] as Dorsavia.Types.SerializableClassAttribute;
                if (attribute != null)
                {
                    typeName = attribute.Name;
                }
            }
            name = typeName ?? type.Name;
            return name;
        }


    }

    /// <summary>
    /// A command for querying data.
    /// </summary>
    [SerializableClass("NamedQuery")]
    public class NamedQuery<T> : Query<T> where T : DukeBindableObject
    {
        /// <summary>
        /// The name of the stored query.
        /// </summary>
        [SerializableField("name")]
        private String _name;
        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public NamedQuery()
            : base()
        {
        }

        /// <summary>
        /// The name of the stored query to use.
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

   
    }
}
