namespace Tekla.Reviewer.Observables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents an observable collection projection that flattens multiple <see cref="IEnumerable{T}"/>s 
    /// and returns unique <typeparamref name="TElement"/> instances. Changes to the source collection 
    /// or any of the projected collections are propagated to the projected collection.
    /// </summary>
    /// <typeparam name="TSource">Type of the source's elements.</typeparam>
    /// <typeparam name="TElement">Type of the elements.</typeparam>
    internal class ObservableSelectManyDistinct<TSource, TElement> : ObservableSelectMany<TSource, TElement>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableSelectManyDistinct{TSource, TElement}"/> class 
        /// that projects, flattens and returns unique elements of the specified source.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="selector">Function to project source collection elements into <see cref="IEnumerable{T}"/>s.</param>
        /// <param name="dependencies">Source collection element dependencies.</param>
        public ObservableSelectManyDistinct(IEnumerable<TSource> source, Func<TSource, IEnumerable<TElement>> selector, params object[] dependencies)
            : base(source, selector, dependencies)
        {
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public override IEnumerator<TElement> GetEnumerator()
        {
            // Duplicates are dropped using the default equality comparer for TElement, keeping the
            // first occurrence in dictionary order. An element held by several projected
            // collections appears once and stays while any of them still holds it. The result is
            // recomputed on every enumeration.
            return this.Collections.Values.SelectMany(i => i).Distinct().GetEnumerator();
        }
    }
}
