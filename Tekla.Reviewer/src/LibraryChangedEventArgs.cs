using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Event arguments describing the primitives added, changed and removed in a library.
    /// </summary>
    /// <typeparam name="T">The type of the primitives.</typeparam>
    public class LibraryChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Null arguments become empty sequences, so handlers can enumerate without null checks.
        /// The parameter order is added, removed, changed, which differs from the property order,
        /// so named arguments avoid mix-ups.
        /// </summary>
        public LibraryChangedEventArgs(IEnumerable<T> added = null, IEnumerable<T> removed = null, IEnumerable<T> changed = null)
        {
            this.Added = added ?? Enumerable.Empty<T>();
            this.Changed = changed ?? Enumerable.Empty<T>();
            this.Removed = removed ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Gets the added primitives.
        /// </summary>
        public IEnumerable<T> Added { get; private set; }

        /// <summary>
        /// Gets the changed primitives.
        /// </summary>
        public IEnumerable<T> Changed { get; private set; }

        /// <summary>
        /// Gets the removed primitives.
        /// </summary>
        public IEnumerable<T> Removed { get; private set; }
    }
}
