using System.Collections.Generic;

namespace Tekla.Reviewer.Observables
{
    /// <summary>
    /// Implements an observable element that contains elements from specified sequence.
    /// <para>The sequence does not support notifications.</para>
    /// </summary>
    /// <typeparam name="T">The element type.</typeparam>
    internal class ObservableThrottle<T> : ObservableEnumerable<T, T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableThrottle{T}"/> class with specified arguments.
        /// </summary>
        /// <param name="source">A sequence of elements.</param>
        public ObservableThrottle(IEnumerable<T> source)
            : base(source, new object[0])
        {            
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator of the source sequence that can be used to iterate through the collection.</returns>
        public override IEnumerator<T> GetEnumerator()
        {
            // The source is enumerated directly with no filtering or caching, so each enumeration
            // sees the source's current contents.
            return Source.GetEnumerator();
        }
    }
}
