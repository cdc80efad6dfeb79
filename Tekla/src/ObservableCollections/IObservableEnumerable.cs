using System.Collections.Generic;
using System.ComponentModel;

namespace Tekla.ObservableCollections
{
    /// <summary>
    /// A sequence that reports the values added and removed, and changes of its properties.
    /// </summary>
    public interface IObservableEnumerable<TElement> : IEnumerable<TElement>, INotifyCollectionModified<TElement>, INotifyPropertyChanged
    {
    }
}
