namespace Tekla.Reviewer.Observables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a filtered <see cref="IEnumerable{T}"/> where changes to the source collection are
    /// propagated to the filtered collection.
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    internal class ObservableWhere<T> : ObservableEnumerable<T, T>
    {
        private readonly Func<T, bool> predicate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableWhere{T}"/> class that filters the elements of the specified source.
        /// </summary>
        /// <param name="source">The source collection.</param>
        /// <param name="predicate">Filter predicate.</param>
        /// <param name="dependencies">Source collection element dependencies.</param>
        public ObservableWhere(IEnumerable<T> source, Func<T, bool> predicate, params object[] dependencies)
            : base(source, dependencies)
        {
            // Checked after the base constructor has run. Without it, a null predicate would fail
            // only at the first enumeration.
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            this.predicate = predicate;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public override IEnumerator<T> GetEnumerator()
        {
            // Nothing is cached. The predicate runs again over the current source on every
            // enumeration, so elements enter or leave the view as soon as the source or their
            // state changes.
            foreach (T element in this.Source.Where(this.predicate))
            {
                yield return element;
            }
        }
    }
}
