namespace Tekla.Reviewer.Observables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents an observable collection projection.
    /// </summary>
    /// <typeparam name="TSource">Type of the source's elements.</typeparam>
    /// <typeparam name="TElement">Type of the elements.</typeparam>
    internal class ObservableSelect<TSource, TElement> : ObservableEnumerable<TSource, TElement>
    {
        private readonly Func<TSource, TElement> selector;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableSelect{TSource, TElement}"/> class that
        /// projects elements of the specified source.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="selector">Function to map source elements to <typeparamref name="TElement"/>-typed elements.</param>
        /// <param name="dependencies">Source collection element dependencies.</param>
        public ObservableSelect(IEnumerable<TSource> source, Func<TSource, TElement> selector, params object[] dependencies)
            : base(source, dependencies)
        {
            // The base constructor has already run by now. Without this check a null selector
            // would fail only later, when the first enumeration calls Select.
            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            this.selector = selector;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public override IEnumerator<TElement> GetEnumerator()
        {
            // Nothing is cached. Each enumeration reruns the selector over the current source, so
            // results match the source as it is now, and a selector that creates objects yields
            // new instances every time.
            foreach (TElement element in this.Source.Select(this.selector))
            {
                yield return element;
            }
        }
    }
}
