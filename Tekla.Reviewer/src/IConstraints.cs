using System.Collections.Generic;
using Tekla.Reviewer.Primitives;
using Tekla.ObservableCollections;
using System.Collections.Specialized;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A library of constraints.
    /// </summary>
    /// <remarks>This class synchronizes access to internal collections.</remarks>
    public interface IConstraints : IEnumerable<Constraint>, INotifyCollectionChanged
    {
        /// <summary>
        /// Gets the constraint specified by the identifier, or <value>null</value> if the identifier is not present in this library.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The constraint associated with the identifier.</returns>
        Constraint this[string identifier] { get; }

        /// <summary>
        /// Gets the number of constraints in the library.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the next unique identifier for the library.
        /// </summary>
        int NextId { get; }

        /// <summary>
        /// Gets the constraints assoicated with the specified issue.
        /// </summary>
        /// <param name="issue">The Issue</param>
        /// <returns>The collection of constraints.</returns>
        IEnumerable<Constraint> GetConstraints(Issue issue);

        void Add(Constraint constraint);

        void Remove(Constraint constraint);
    }
}
