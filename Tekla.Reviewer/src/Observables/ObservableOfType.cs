using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Tekla.WPF;

namespace Tekla.Reviewer.Observables
{
    /// <summary>
    /// Implements the observable element that contains only elements of specified type.
    /// </summary>
    /// <typeparam name="TElement">The element type.</typeparam>
    internal class ObservableOfType<TElement> : IObservableEnumerable<TElement>
    {
        /// <summary>
        /// The source list.
        /// </summary>
        private readonly IEnumerable source;

        /// <summary>
        /// The subscription to the collection changes of the source; disposed with this instance.
        /// </summary>
        private readonly IDisposable dependency;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableOfType{TElement}"/> class with specified arguments.
        /// </summary>
        /// <param name="source">A sequence of elements.</param>
        public ObservableOfType(IEnumerable source)
        {
            // Checked here because the extension method forwards the source without its own null
            // guard.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            this.source = source;
            // Any change in the source is reported as a reset rather than as individual adds and
            // removes, since positions in the filtered view differ from positions in the source.
            this.dependency = this.source.AddCollectionChangedHandler(delegate
            {                
                // RaiseReset is called on the event field even when no handler is attached.
                this.CollectionChanged.RaiseReset(this);
            });
        }

        /// <summary>
        /// Disposes of the object.
        /// </summary>
        public void Dispose()
        {
            // Disposing detaches the source handler; without it the source keeps this instance
            // alive through its event subscription.
            dependency.Dispose();
        }

        /// <summary>
        /// Raised when item in collection has added, removed, or cleared from the collection.        
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{TElement}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<TElement> GetEnumerator()
        {
            // OfType skips both nulls and elements of other types, so the count can be smaller
            // than the source's.
            foreach (TElement element in this.source.OfType<TElement>())
            {
                yield return element;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
