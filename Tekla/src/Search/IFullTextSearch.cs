using System.Collections.Generic;

namespace Tekla.Search
{
    /// <summary>
    /// A full text search against an object of type <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type of object contained in results from the full text search.
    /// </typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "This interface is only used as a generics constraint.")]
    public interface IFullTextSearch<out T>
    {
        /// <summary>
        /// Gets all items where a word equals the specified <paramref name="word"/>.
        /// </summary>
        IEnumerable<T> WhereWordEquals(string word);

        /// <summary>
        /// Gets all items that contain a word beginning with the specified fragment.
        /// </summary>
        IEnumerable<T> WhereWordBeginsWith(string wordFragment);

        /// <summary>
        /// Gets all items that contain a word ending with the specified fragment.
        /// </summary>
        IEnumerable<T> WhereWordEndsWith(string wordFragment);

        /// <summary>
        /// Gets all items that contain a word with the specified fragment anywhere inside it.
        /// </summary>
        IEnumerable<T> WhereWordContains(string wordFragment);

        /// <summary>
        /// Gets words in the object.
        /// </summary>
        IEnumerable<string> Words { get; }
    }
}
