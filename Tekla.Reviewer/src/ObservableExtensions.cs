using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Tekla.Reviewer.Observables;
using Tekla.WPF;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Observable extensions for <see cref="IEnumerable"/> and <see cref="IEnumerable{T}"/>.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Converts the specified source to an <see cref="IObservableEnumerable{TElement}"/> that contains elements 
        /// of given type.
        /// <para>
        /// It assumes that the given collection of elements, referenced by the <paramref name="source"/>, 
        /// supports notification through <see cref="INotifyCollectionChanged"/> interface.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The element type.</typeparam>
        /// <param name="source">The source elements. It must supports <see cref="INotifyCollectionChanged"/></param>
        /// <returns>Returns the new sequence of observable elements.</returns>
        public static IObservableEnumerable<T> ObservableOfType<T>(this IEnumerable source)
        {
            // The source is not checked for null here; the ObservableOfType constructor throws
            // ArgumentNullException itself, so the guard lives in one place.
            return new ObservableOfType<T>(source);
        }

        /// <summary>
        /// Determines whether or not the elements of a sequence satisfy a condition and reevaluates the 
        /// determination if at least one element of <paramref name="dependencies"/> changes.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="source">A sequence of elements.</param>
        /// <param name="predicate">A condition to test elements.</param>
        /// <param name="dependencies">
        /// The list of dependencies that are observed. The dependency should support <see cref="INotifyCollectionChanged"/> 
        /// or <see cref="INotifyPropertyChanged"/> interface; otherwise, this argument has no power.
        /// </param>
        /// <returns>The sequence that contains elements that satisfy the condition.</returns>
        public static IObservableEnumerable<T> ObservableWhere<T>(this IEnumerable<T> source, 
            Func<T, bool> predicate, params object[] dependencies)
        {
            // All three arguments are checked before the instance is built, so a bad call fails at
            // the call site rather than on first enumeration or first change notification.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            // An empty dependency array is accepted and only means no extra reevaluation triggers;
            // a null array, possible when null is passed explicitly to the params argument, is
            // rejected.
            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            // The predicate is kept by the returned instance and runs again on every reevaluation,
            // so it should be cheap and free of side effects.
            return new ObservableWhere<T>(source, predicate, dependencies);
        }

        /// <summary>
        /// Projects each element of a sequence into a new observable sequence form and reevaluates the 
        /// projection if at least one element of <paramref name="dependencies"/> changes. 
        /// </summary>
        /// <typeparam name="TSource">The source type.</typeparam>
        /// <typeparam name="T">The project type.</typeparam>
        /// <param name="source">A sequence of elements.</param>
        /// <param name="selector">A transform function to apply to each element.</param>
        /// <param name="dependencies">
        /// The list of dependencies that are observed. The dependency should support <see cref="INotifyCollectionChanged"/> 
        /// or <see cref="INotifyPropertyChanged"/> interface; otherwise, this argument has no power.
        /// </param>
        /// <returns>An observable enumerable whose elements are the result of invoking the transform function on each 
        /// element of source.</returns>
        public static IObservableEnumerable<T> ObservableSelect<TSource, T>(this IEnumerable<TSource> source, 
            Func<TSource, T> selector, params object[] dependencies)
        {
            // The same guard order as ObservableWhere: source, then selector, then dependencies,
            // so the first null argument named in the exception is deterministic.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            // Passing null explicitly to params yields a null array rather than an empty one,
            // which is why this check is needed even though callers usually omit the argument.
            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            // The selector runs again on reevaluation, so a selector that creates new objects
            // yields new instances after each change of a dependency.
            return new ObservableSelect<TSource, T>(source, selector, dependencies);
        }

        /// <summary>
        /// Projects each element of a sequence to an observable sequence of <paramref name="selector"/> and invokes the result 
        /// selector function on each element thereof and reevaluates the projection if at least one element of 
        /// <paramref name="dependencies"/> changes. The resulting observable sequences are concatenated into one observable 
        /// sequence.
        /// <para>The subsequence represents a one-to-many projection while the result selector represents a projection 
        /// which includes its original element type.</para>
        /// </summary>
        /// <typeparam name="TSource">The source type.</typeparam>
        /// <typeparam name="T">The project type.</typeparam>
        /// <param name="source">A sequence of elements.</param>
        /// <param name="selector">A transform function to apply to each element.</param>
        /// <param name="dependencies">
        /// The list of dependencies that are observed. The dependency should support <see cref="INotifyCollectionChanged"/> 
        /// or <see cref="INotifyPropertyChanged"/> interface; otherwise, this argument has no power.
        /// </param>
        /// <returns>An observable enumerable whose elements are the result of invoking the one-to-many transform function on 
        /// each element of an input sequence.</returns>
        public static IObservableEnumerable<T> ObservableSelectMany<TSource, T>(this IEnumerable<TSource> source, 
            Func<TSource, IEnumerable<T>> selector, params object[] dependencies)
        {
            // Guards match the single-valued projections; a selector that returns null for an
            // element is not checked here.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            // Results are concatenated in source order, so an element produced by two source items
            // appears twice; use ObservableSelectManyDistinct to drop duplicates.
            return new ObservableSelectMany<TSource, T>(source, selector, dependencies);
        }

        /// <summary>
        /// Projects each element of a sequence to an observable sequence of <paramref name="selector"/> and invokes the result 
        /// selector function on each element thereof and reevaluates the projection if at least one element of 
        /// <paramref name="dependencies"/> changes. The resulting observable sequences are concatenated into one observable 
        /// sequence with no duplicates.
        /// <para>The subsequence represents a one-to-many projection while the result selector represents a projection 
        /// which includes its original element type.</para>
        /// </summary>
        /// <typeparam name="TSource">The source type.</typeparam>
        /// <typeparam name="T">The project type.</typeparam>
        /// <param name="source">A sequence of elements.</param>
        /// <param name="selector">A transform function to apply to each element.</param>
        /// <param name="dependencies">
        /// The list of dependencies that are observed. The dependency should support <see cref="INotifyCollectionChanged"/> 
        /// or <see cref="INotifyPropertyChanged"/> interface; otherwise, this argument has no power.
        /// </param>
        /// <returns>An observable enumerable whose elements are the result of invoking the one-to-many transform function on 
        /// each element of an input sequence and no duplicates.</returns>
        public static IObservableEnumerable<T> ObservableSelectManyDistinct<TSource, T>(this IEnumerable<TSource> source, 
            Func<TSource, IEnumerable<T>> selector, params object[] dependencies)
        {
            // The same null rules as ObservableSelectMany; only the returned type differs, which
            // removes duplicate projected elements.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            // Duplicates are decided by the returned implementation, so element types should have
            // consistent equality for the result to be meaningful.
            return new ObservableSelectManyDistinct<TSource, T>(source, selector, dependencies);
        }

        /// <summary>
        /// Creates an <see cref="IObservableLookup{TKey,T}"/> from an <see cref="IEnumerable{TSource}"/> 
        /// using the specified key selector and reevaluates it if at least one element of 
        /// <paramref name="dependencies"/> changes.
        /// <para>
        /// The element values of each created group in the lookup will be the elements from the collection for which the 
        /// key selector returned that key.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The groupings type.</typeparam>
        /// <typeparam name="TKey">The key type for groupings.</typeparam>
        /// <param name="source">An <see cref="IEnumerable{TSource}"/> to create an observable lookup from.</param>
        /// <param name="keySelector">A function to extract a key from each element.</param>
        /// <param name="dependencies">
        /// The list of dependencies that are observed. The dependency should support <see cref="INotifyCollectionChanged"/> 
        /// or <see cref="INotifyPropertyChanged"/> interface; otherwise, this argument has no power.
        /// </param>
        /// <returns>An observable lookup that contains keys and value collection selected from the input sequence.</returns>
        public static IObservableLookup<TKey, T> ToObservableLookup<TKey, T>(this IEnumerable<T> source, 
            Func<T, TKey> keySelector, params object[] dependencies)
        {
            // The key selector runs for each element on every reevaluation; elements whose key
            // changes move between groups only when a dependency change triggers that
            // reevaluation.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }

            if (dependencies == null)
            {
                throw new ArgumentNullException("dependencies");
            }

            // The lookup indexer returns an empty sequence for a missing key rather than throwing,
            // so callers can bind to keys before they appear.
            return new ObservableToLookup<TKey, T>(source, keySelector, dependencies);
        }

        /// <summary>
        /// Throttles an <see cref="IEnumerable{TSource}"/> source.
        /// </summary>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <param name="source">A sequence of elements.</param>
        /// <returns>An observable sequence of elements.</returns>
        public static IObservableEnumerable<T> Throttle<T>(this IEnumerable<T> source)
        {
            // Only the source is checked; the returned instance is built with an empty dependency
            // list, so no dependency objects are observed.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // ObservableThrottle enumerates the source directly, so the result reflects the
            // source's current content each time it is enumerated.
            return new ObservableThrottle<T>(source);
        }

        /// <summary>
        /// Synchronizes <see cref="IEnumerable{TElement}"/> with the specified target. 
        /// The target list is updated on local thread on every simulation from dispatcher thread.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="target">The target list.</param>
        /// <returns>The <see cref="IDisposable"/> instance that can be used to dispose the bind.</returns>
        public static IDisposable SynchronizeWith<TElement>(this IEnumerable<TElement> source, 
            ICollection<TElement> target)
        {
            // Both ends are required; the returned bridge keeps the target updated until it is
            // disposed, so callers must keep and dispose that handle to stop updates.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // The target is written by the bridge, so other code should not edit it while the bind
            // is active or the two lists may diverge.
            return new ObservableBridge<TElement>(source, target);
        }
    }
}
