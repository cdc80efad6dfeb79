using System.Diagnostics.CodeAnalysis;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A data source that contain a collection of name-value pairs with complete method of relational-style access of the 
    /// data source attributes.
    /// <para>The data source can contain a lot of attributes to store some specific information with complete method
    /// of relational-style access (such as an index.)</para>
    /// </summary>
    [SuppressMessage(
        "Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Member", Justification = "Member refers to model element attribute")]
    public interface IDataSource
    {
        /// <summary>
        /// Retrieves the value of the source attribute identified by the specified identifier.
        /// </summary>
        /// <param name="identifier">The attribute identifier.</param>
        /// <returns>The attribute value.</returns>
        object this[string identifier] { get; }

        /// <summary>
        /// Try to retrieve the value of the attribute identified by the specified identifier.
        /// </summary>
        /// <param name="identifier">The attribute identifier.</param>
        /// <param name="result">The attribute value.</param>
        /// <returns><c>True</c> if the attribute exists and value is retrieved; otherwise, <c>false</c>.</returns>
        bool TryGet(string identifier, out object result);
    }
}
