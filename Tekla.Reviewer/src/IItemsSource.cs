using System.Collections.Generic;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides a list of items.
    /// </summary>
    /// <typeparam name="T">The type of item in the list.</typeparam>
    public interface IItemsSource<out T>
    {
        /// <summary>
        /// Covariant, so a source of a derived item type can be used where a base item source is
        /// expected.
        /// </summary>
        IEnumerable<T> Items { get; }
    }
}
