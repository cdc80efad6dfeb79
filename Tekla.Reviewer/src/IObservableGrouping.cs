using System.ComponentModel;
using Tekla.WPF;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a collection of objects that have a common key.
    /// </summary>
    /// <typeparam name="TKey">The type of the key of the <see cref="IObservableGrouping{TKey,TElement}"/>.</typeparam>
    /// <typeparam name="TElement">The type of the values in the <see cref="IObservableGrouping{TKey,TElement}"/>.</typeparam>
    public interface IObservableGrouping<out TKey, out TElement> : IObservableEnumerable<TElement>, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the key of the <see cref="IObservableGrouping{TKey,TElement}"/>.
        /// </summary>
        TKey Key { get; }
    }
}
