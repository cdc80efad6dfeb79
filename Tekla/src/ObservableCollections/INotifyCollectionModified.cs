using System;

namespace Tekla.ObservableCollections
{
    /// <summary>
    /// Provides functionality for notifying listeners that a collection has been modified.
    /// </summary>
    /// <typeparam name="TElement">
    /// The type of objects in the collection.
    /// </typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "This interface is only used as a generics constraint.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "T", Justification = "This interface is only used a generics constraint.")]
    public interface INotifyCollectionModified<TElement>
    {
        /// <summary>
        /// Occurs when an item in a collection is modified.
        /// </summary>
        event EventHandler<CollectionModifiedEventArgs<TElement>> CollectionModified;
    }
}
