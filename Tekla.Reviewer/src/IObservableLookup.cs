using Tekla.WPF;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a collection of keys each mapped to one or more values.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the <see cref="IObservableLookup{TKey,TElement}"/>.</typeparam>
    /// <typeparam name="TElement">The type of the elements in the <see cref="IObservableLookup{TKey,TElement}"/>.</typeparam>
    public interface IObservableLookup<TKey, out TElement> : IObservableEnumerable<IObservableGrouping<TKey, TElement>>
    {
        /// <summary>
        /// Determines whether a specified key is in the <see cref="IObservableLookup{TKey,TElement}"/>.
        /// </summary>
        /// <param name="key">The key to search for in the <see cref="IObservableLookup{TKey,TElement}"/>.</param>
        /// <returns><c>True</c> if <paramref name="key"/> is in the <see cref="IObservableLookup{TKey,TElement}"/>; 
        /// otherwise, <c>False</c>.</returns>
        bool Contains(TKey key);

        /// <summary>
        /// Gets the number of key/values collection pairs in the <see cref="IObservableLookup{TKey,TElement}"/>.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets the value sequence associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the desired value sequence.</param>
        /// <returns>The value sequence associated with the specified key. 
        /// If the specified key is not found, a get operation returns an empty sequence.</returns>
        IObservableEnumerable<TElement> this[TKey key] { get; }
    }
}
