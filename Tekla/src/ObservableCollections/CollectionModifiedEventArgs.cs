/*
 * Event data listing the items added to and removed from a collection, built directly or by
 * diffing two snapshots.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Tekla.ObservableCollections
{
    public class CollectionModifiedEventArgs<TElement>
        : EventArgs
    {
        public CollectionModifiedEventArgs(
            TElement[] added,
            TElement[] removed
            )
        {
            // A null array becomes one shared empty collection, so Added and Removed are never
            // null.
            Added = added == null ? EmptyCollection : new ReadOnlyCollection<TElement>(added);
            Removed = removed == null ? EmptyCollection : new ReadOnlyCollection<TElement>(removed);
        }

        static public CollectionModifiedEventArgs<TElement> FromDifference(
            IEnumerable<TElement> oldVersion,
            IEnumerable<TElement> newVersion
            )
        {
            // Except uses default equality and drops duplicates, e.g. old {a, b, b} and new {b, c}
            // give added {c} and removed {a}; ToArray takes both results now, so a live newVersion
            // may change afterwards.
            return new CollectionModifiedEventArgs<TElement>(
                added: (newVersion.Except(oldVersion)).ToArray(),
                removed: (oldVersion.Except(newVersion)).ToArray()
                );
        }

        public ReadOnlyCollection<TElement> Added
        {
            get;
            private set;
        }

        public ReadOnlyCollection<TElement> Removed
        {
            get;
            private set;
        }

        private static readonly ReadOnlyCollection<TElement> EmptyCollection = new ReadOnlyCollection<TElement>(new TElement[0]);
    }
}
