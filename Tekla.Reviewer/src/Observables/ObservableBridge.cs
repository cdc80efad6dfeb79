namespace Tekla.Reviewer.Observables
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Tekla.WPF;

    /// <summary>
    /// Bridge that guarantees that changes to the source <see cref="IEnumerable{T}"/> are propagated to the target <see cref="ICollection{T}"/>.
    /// </summary>
    /// <remarks>
    /// Data binding typically binds to properties with a get and set accessor. As a result projected properties that return non-writable 
    /// collections like <see cref="IEnumerable{T}"/> cannot be data-bound. The bridge fills this gap: it makes the <see cref="ICollection{T}"/>
    /// property binding aware and updates it whenever the source <see cref="IEnumerable{T}"/> changes.
    /// </remarks>
    internal class ObservableBridge<TElement> : IDisposable
    {
        private readonly IEnumerable<TElement> source;

        private readonly ICollection<TElement> target;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableBridge{TElement}"/> class.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="target">The target collection.</param>
        public ObservableBridge(IEnumerable<TElement> source, ICollection<TElement> target)
        {
            this.source = source;
            this.target = target;
            // Existing target items are kept. The source's current elements are appended before
            // the handler is attached.
            foreach (TElement element in this.source)
            {
                this.target.Add(element);
            }

            this.source.AddCollectionChangedHandler(new NotifyCollectionChangedEventHandler(OnCollectionChanged));
        }

        public void Dispose()
        {
            // A new delegate for the same method and instance compares equal, so this removes the
            // handler the constructor added.
            this.source.RemoveCollectionChangedHandler(new NotifyCollectionChangedEventHandler(OnCollectionChanged));
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // On reset the target is rebuilt entirely from the source.
                this.target.Clear();
                foreach (TElement element in this.source)
                {
                    this.target.Add(element);
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    foreach (TElement element in e.OldItems)
                    {
                        // Removes only the first equal item; a missing item is ignored.
                        this.target.Remove(element);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (TElement element in e.NewItems)
                    {
                        // Appended at the end regardless of the event's index, so after inserts or
                        // moves the target's order can differ from the source's.
                        this.target.Add(element);
                    }
                }
            }
        }
    }
}
