using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A live view over collections: it raises CollectionChanged when its sources change, and
    /// Dispose detaches it from them.
    /// </summary>
    public interface IObservableEnumerable<out T> : IEnumerable<T>, INotifyCollectionChanged, IDisposable
    {
    }
}
