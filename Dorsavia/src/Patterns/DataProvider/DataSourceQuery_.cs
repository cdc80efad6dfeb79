using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Interface that is used by #DataProvider objects that can query data from that data provider.
    /// </summary>
    /// <typeparam name="T">The query result item class.</typeparam>
    /// <remarks>
    /// If a class implements this type, it should override Object.GetType method so that it
    /// returns the type of the object for which the instance has been created, instead of
    /// the derived class that implements this interface. For example:
    /// <code>
    /// public class MyQueryClass: IDataSourceQuery&lt;SomeClass&gt;
    /// {
    ///     private Class _link;
    ///
    ///     public MyQueryClass(SomeClass link)
    ///     {
    ///         _link = link;
    ///     }
    ///
    ///     public override Type GetType()
    ///     {
    ///         return _link.GetType();
    ///     }
    /// }
    /// </code>
    /// </remarks>
    public interface IDataSourceQuery<T> where T: DukeBindableObject
    {
        /// <summary>
        /// Executes the query to the data source, and puts the results to the given list of objects.
        /// </summary>
        /// <param name="results">The list to which the results (if any) are placed.</param>
        /// <param name="queryDefinition">The query definition.</param>
        /// <returns>True, if the query returned results. If false, the caller may not expect any new items added to the list.</returns>
        bool ExecuteQuery(IList<T> results, QueryDefinition<T> queryDefinition, IDataSourceQuery<DukeBindableObject> parentQueryObject);

        /// <summary>
        /// Deletes the given object and all of its dependents, whose dependency type
        /// is parent.
        /// </summary>
        /// <param name="obj">The object to delete.</param>
        /// <param name="objectNamespace">The namespace of the id of the object.</param>
        /// <param name="objectIdentifierName">The name of the id of the object.</param>
        /// <returns>0 if all was OK, otherwise errors.</returns>
        int Delete(T obj, string objectNamespace, string objectIdentifierName);

        /// <summary>
        /// Creates a new entity object. The object is expected to be initialized with all default values.
        /// </summary>
        /// <returns>The created object, or null if the creating failed.</returns>
        T CreateObject();

        /// <summary>
        /// Expands the format specifies in the query. For example, filter specifies are replaced with the actual filter values.
        /// </summary>
        /// <param name="objects">The list of objects exist in the query.</param>
        /// <param name="sql">The sql string with possible format specifiers.</param>
        /// <returns>The query string with all format specifiers replaced.</returns>
        string ExpandFormatSpecifiers(List<T> objects, string sql);

        /// <summary>
        /// Sets the data provider that has created this instance of data source query.
        /// </summary>
        /// <param name="dataProvider">The data provider to set.</param>
        void SetDataProvider(DataProvider dataProvider);

        /// <summary>
        /// Returns the data proxy that has created this instance of data source query. May be null.
        /// </summary>
        /// <returns>The data provider, or null.</returns>
        DataProvider GetDataProvider();

        /// <summary>
        /// Returns the name of the data set to which this data source query belongs to.
        /// </summary>
        /// <returns>The name of the data set inside the data source.</returns>
        string GetDataSetName();

        /// <summary>
        /// Returns the name of the id inside this data set.
        /// </summary>
        /// <returns>The of the id property of the data item inside the data set.</returns>
        string GetDataSetElementIdentifierName();

        /// <summary>
        /// Returns the data provider specific <see cref="IDataSourceQuery&lt;DukeBindableObject&gt;"/>. This
        /// method is used for replacing a data source query with a more specific one.
        /// </summary>
        /// <returns>The data source query implementation.</returns>
        IDataSourceQuery<T> GetDataSourceQueryImplementation();
    }
}
