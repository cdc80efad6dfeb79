namespace Tekla.Reviewer.Observables
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using Tekla.WPF;

    /// <summary>
    /// Represents an observable collection projection that flattens multiple <see cref="IEnumerable{T}"/>s into one 
    /// collection where changes to the source collection or any of the projected collections are
    /// propagated to the projected collection.
    /// </summary>
    /// <typeparam name="TSource">Type of the source's elements.</typeparam>
    /// <typeparam name="TElement">Type of the elements.</typeparam>
    internal class ObservableSelectMany<TSource, TElement> : ObservableEnumerable<TSource, TElement>
    {
        private readonly Func<TSource, IEnumerable<TElement>> selector;

        /// <summary>
        /// Holds one projected collection per source element. Source elements are dictionary keys,
        /// so each must be non-null and appear at most once; a duplicate makes Add throw.
        /// </summary>
        private readonly Dictionary<TSource, IEnumerable<TElement>> collections = new Dictionary<TSource, IEnumerable<TElement>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableSelectMany{TSource, TElement}"/> class that
        /// projects and flattens the elements of the specified source.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="selector">Function to project source collection elements into <see cref="IEnumerable{T}"/>s.</param>
        /// <param name="dependencies">Source collection element dependencies.</param>
        public ObservableSelectMany(IEnumerable<TSource> source, Func<TSource, IEnumerable<TElement>> selector, params object[] dependencies)
            : base(source, dependencies)
        {
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }
            
            // Stored before the loop because Add calls the selector.
            this.selector = selector;
            foreach (TSource element in source)
            {
                Add(element);
            }
        }

        /// <summary>
        /// Gets the projected collections.
        /// </summary>
        protected Dictionary<TSource, IEnumerable<TElement>> Collections
        {
            get { return this.collections; }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public override IEnumerator<TElement> GetEnumerator()
        {
            // The order follows the dictionary's values, which need not match the source order
            // once elements have been removed and added.
            foreach (TElement element in this.collections.Values.SelectMany(i => i))
            {
                yield return element;
            }
        }

        protected override void OnSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Reset();
            }
            else
            {
                // Old items are removed before new ones are added, so a move or replace of the
                // same element frees its key before Add uses it again.
                if (e.OldItems != null)
                {
                    foreach (TSource element in e.OldItems)
                    {
                        Remove(element);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (TSource element in e.NewItems)
                    {
                        Add(element);
                    }
                }
            }

            // The source's event arguments are not passed on, since they describe TSource items
            // rather than flattened elements.
            RaiseCollectionChanged();
        }

        protected override void OnSourceElementPropertyChanged(object sourceElement, PropertyChangedEventArgs e)
        {
            var element = (TSource)sourceElement;
            if (this.collections.ContainsKey(element))
            {
                IEnumerable<TElement> oldCollection = this.collections[element];
                IEnumerable<TElement> newCollection = this.selector(element);
                // A property change may make the selector return another collection, and handlers
                // move only then. If the same instance comes back, its own changes already arrive
                // through OnCollectionChanged.
                if (!ReferenceEquals(oldCollection, newCollection))
                {
                    oldCollection.RemoveCollectionChangedHandler(OnCollectionChanged);
                    newCollection.AddCollectionChangedHandler(OnCollectionChanged);

                    this.collections[element] = newCollection;

                    RaiseCollectionChanged();
                }
            }
        }

        /// <summary>
        /// A dependency can affect every selector result, so all projections are rebuilt.
        /// </summary>
        protected override void OnDependencyPropertyChanged(object dependency, PropertyChangedEventArgs e)
        {
            Reset();
            RaiseCollectionChanged();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged();
        }

        private void Reset()
        {
            Clear();
            foreach (TSource element in this.Source)
            {
                Add(element);
            }
        }

        private void Clear()
        {
            // Handlers are detached before the entries are dropped, so discarded collections no
            // longer call into this view.
            foreach (IEnumerable<TElement> collection in this.collections.Values)
            {
                collection.RemoveCollectionChangedHandler(OnCollectionChanged);
            }

            this.collections.Clear();
        }

        private void Add(TSource element)
        {
            IEnumerable<TElement> collection = this.selector(element);
            collection.AddCollectionChangedHandler(OnCollectionChanged);

            this.collections.Add(element, collection);
        }

        private void Remove(TSource element)
        {
            // Throws if the element was never added.
            IEnumerable<TElement> collection = this.collections[element];
            collection.RemoveCollectionChangedHandler(OnCollectionChanged);

            this.collections.Remove(element);
        }
    }
}
