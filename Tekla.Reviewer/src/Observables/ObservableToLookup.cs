/*
 * Groups the elements of a source collection by a key function and keeps the groups current as the
 * source changes. Two dictionaries share the state: one maps each key to its grouping, the other
 * maps each element to the grouping it was last placed in. Source changes, element property
 * changes and dependency changes all go through the same private Add, Remove and Reset steps. Each
 * handler updates these dictionaries before calling the base handler.
 */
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
    /// Represents an observable grouping lookup where changes to the source collection are propagated to the lookup.
    /// </summary>
    /// <typeparam name="TKey">Type of the <see cref="IGrouping{TKey, TElement}"/> key.</typeparam>
    /// <typeparam name="TElement">Type of the <see cref="IGrouping{TKey, TElement}"/> elements.</typeparam>
    internal class ObservableToLookup<TKey, TElement> : ObservableEnumerable<TElement, IObservableGrouping<TKey, TElement>>, IObservableLookup<TKey, TElement>
    {
        private readonly Func<TElement, TKey> keySelector;

        /// <summary>
        /// Groupings are created on first use of a key and are never removed, only emptied, so
        /// enumeration, Count and Contains skip groupings with no elements.
        /// </summary>
        private readonly Dictionary<TKey, ObservableGrouping<TKey, TElement>> groupings = new Dictionary<TKey, ObservableGrouping<TKey, TElement>>();

        /// <summary>
        /// Records where each element was placed, so it can be removed even after its key has
        /// changed.
        /// </summary>
        private readonly Dictionary<TElement, ObservableGrouping<TKey, TElement>> elementGroupings = new Dictionary<TElement, ObservableGrouping<TKey, TElement>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableToLookup{TKey, TElement}"/> class.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="keySelector">Function to extract the lookup key from the source collection element.</param>
        /// <param name="dependencies">Source collection element dependencies.</param>
        public ObservableToLookup(IEnumerable<TElement> source, Func<TElement, TKey> keySelector, params object[] dependencies)
            : base(source, dependencies)
        {
            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }

            this.keySelector = keySelector;
            // Fills the groupings at construction; later changes arrive through the overridden
            // handlers.
            foreach (TElement element in source)
            {
                Add(element);
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public override IEnumerator<IObservableGrouping<TKey, TElement>> GetEnumerator()
        {
            foreach (ObservableGrouping<TKey, TElement> grouping in this.groupings.Values.Where(g => g.Count > 0))
            {
                yield return grouping;
            }
        }

        public bool Contains(TKey key)
        {
            // A key whose grouping exists but is empty counts as absent.
            return this.groupings.ContainsKey(key) && this.groupings[key].Count > 0;
        }

        protected override void OnSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Reset();
            }
            else
            {
                // Old items are removed before new items are added, so an element in both lists
                // has its elementGroupings entry freed before Add inserts it again.
                if (e.OldItems != null)
                {
                    foreach (TElement element in e.OldItems)
                    {
                        Remove(element);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (TElement element in e.NewItems)
                    {
                        Add(element);
                    }
                }
            }

            // The base handler runs only after the lookup state has been updated.
            base.OnSourceCollectionChanged(e);
        }

        protected override void OnSourceElementPropertyChanged(object sourceElement, PropertyChangedEventArgs e)
        {
            var element = (TElement)sourceElement;
            if (this.elementGroupings.ContainsKey(element))
            {
                ObservableGrouping<TKey, TElement> oldGrouping = GetGrouping(element);
                // Looking up the new key creates its grouping if it is missing. For example, if an
                // element's key changes from A to B, the old grouping is A and the new one is B;
                // they differ, so the element moves from A to B, and A is hidden if it is now
                // empty.
                ObservableGrouping<TKey, TElement> newGrouping = GetGrouping(this.keySelector(element));
                if (oldGrouping != null && !ReferenceEquals(oldGrouping, newGrouping))
                {
                    Remove(element);
                    Add(element);
                }
            }

            base.OnSourceElementPropertyChanged(sourceElement, e);
        }

        protected override void OnDependencyPropertyChanged(object dependency, PropertyChangedEventArgs e)
        {
            Reset();
            base.OnDependencyPropertyChanged(dependency, e);
        }

        private void Reset()
        {
            Clear();
            foreach (TElement element in this.Source)
            {
                Add(element);
            }
        }

        private void Clear()
        {
            foreach (ObservableGrouping<TKey, TElement> grouping in this.groupings.Values)
            {
                // Each grouping is emptied rather than discarded, so grouping instances obtained
                // earlier through the indexer stay the same objects and keep receiving elements.
                grouping.Clear();
            }

            this.elementGroupings.Clear();
        }

        private void Add(TElement element)
        {
            ObservableGrouping<TKey, TElement> grouping = GetGrouping(this.keySelector(element));
            if (grouping != null)
            {
                grouping.Add(element);
            }

            // Dictionary.Add throws if the element is already tracked, so each element may appear
            // in the source only once.
            this.elementGroupings.Add(element, grouping);
        }

        private void Remove(TElement element)
        {
            ObservableGrouping<TKey, TElement> grouping = GetGrouping(element);
            if (grouping != null)
            {
                grouping.Remove(element);
            }

            this.elementGroupings.Remove(element);
        }

        private ObservableGrouping<TKey, TElement> GetGrouping(TKey key)
        {
            return groupings.GetOrAdd(key, k => new ObservableGrouping<TKey, TElement>(k));
        }

        private ObservableGrouping<TKey, TElement> GetGrouping(TElement element)
        {
            return this.elementGroupings.GetValueOrDefault(element);
        }

        public IObservableEnumerable<TElement> this[TKey key]
        {
            // Asking for an unknown key creates and returns an empty grouping, which fills up if
            // elements with that key arrive later.
            get { return GetGrouping(key); }
        }

        public int Count
        {
            get { return this.groupings.Values.Count(g => g.Count > 0); }
        }
    }
}
