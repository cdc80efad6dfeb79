/*
 * Defines change notifications for visual objects: an abstract ChangedEventArgs base and a generic
 * VisualObjectsChangedEventArgs that carries added, changed and removed items as three separate
 * sequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public abstract class ChangedEventArgs : EventArgs
    {
        protected ChangedEventArgs()
        {
        }
    }
}

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class VisualObjectsChangedEventArgs<T> : ChangedEventArgs
    {
        public VisualObjectsChangedEventArgs(IEnumerable<T> added = null, IEnumerable<T> changed = null,
                                       IEnumerable<T> removed = null)
        {
            // A null or omitted argument becomes an empty sequence, so handlers can enumerate all
            // three properties without null checks; non-null sequences are stored as given.
            this.Added = added ?? Enumerable.Empty<T>();
            this.Changed = changed ?? Enumerable.Empty<T>();
            this.Removed = removed ?? Enumerable.Empty<T>();
        }

        public IEnumerable<T> Added { get; private set; }
        public IEnumerable<T> Changed { get; private set; }
        public IEnumerable<T> Removed { get; private set; }
    }
}
