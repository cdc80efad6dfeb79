using System.Collections.Generic;
using System.Collections.Specialized;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
     /// <summary>
    /// A library of issuess.
    /// </summary>
    /// <remarks>This class synchronizes access to internal collections.</remarks>
    public interface IIssues : IEnumerable<Issue>, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the issue specified by the identifier, or <value>null</value> if the identifier is not present in this library.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The issue associated with the identifier.</returns>
        Issue this[string identifier] { get; }

        /// <summary>
        /// Gets the number of issues in the library.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the constraint assoicated with the specified issue.
        /// </summary>
        /// <param name="issue">The issue.</param>
        /// <returns>The constraint.</returns>
        Constraint GetConstraint(Issue issue);

        /// <summary>
        /// Gets the next unique identifier for the library.
        /// </summary>
        int NextId { get; }

        /// <summary>
        /// Gets all issues associated with the specified reference object identifier.
        /// </summary>
        /// <param name="referenceObjectIdentifier"></param>
        /// <returns>The issues.</returns>
        IEnumerable<Issue> GetIssues(string referenceObjectIdentifier);
    }
}
