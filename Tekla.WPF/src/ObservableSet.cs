/*
 * Wraps a HashSet and reports content changes through CollectionChanged and a Count
 * PropertyChanged. Add and Remove raise item-level events. Bulk set operations go through Modify,
 * which compares the contents before and after and raises one Reset only if they differ.
 * Enumeration follows the HashSet's order, not insertion order.
 */
namespace Tekla.WPF
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerDisplay("Count = {Count}")]
    public class ObservableSet<TItem> : IObservableSet<TItem>
    {
        public ObservableSet()
        {
            set = new HashSet<TItem>();
        }

        public ObservableSet(IEnumerable<TItem> sourceCollection)
        {
            // Duplicates in sourceCollection collapse into one element, and no events are raised
            // during construction.
            set = new HashSet<TItem>(sourceCollection);
        }

        #region Add items

        public void AddRange(IEnumerable<TItem> items)
        {
            // Reported like UnionWith: a single Reset plus a Count change, only when items were added.
            Modify(() => set.UnionWith(items));
        }

        public bool Add(TItem element)
        {
            if (set.Add(element))
            {
                // Events fire only when HashSet.Add reports a new element, so adding a duplicate
                // returns false and raises nothing.
                CollectionChanged.Raise(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, element));
                PropertyChanged.Raise(() => Count);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Discards the bool result of Add.
        /// </summary>
        void ICollection<TItem>.Add(TItem element)
        {
            Add(element);
        }

        #endregion

        #region Remove items

        public bool Remove(TItem element)
        {
            if (set.Remove(element))
            {
                CollectionChanged.Raise(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, element));
                PropertyChanged.Raise(() => Count);
                return true;
            }
            return false;
        }

        public void Clear()
        {
            // Clearing an empty set raises nothing.
            if (set.Count > 0)
            {
                set.Clear();
                CollectionChanged.RaiseReset(this);
                PropertyChanged.Raise(() => Count);
            }
        }

        #endregion

        #region Other methods

        public bool Contains(TItem element)
        {
            return set.Contains(element);
        }

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            set.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return set.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ISet methods for different behaviors

        public void ExceptWith(IEnumerable<TItem> other)
        {
            Modify(() => set.ExceptWith(other));
        }

        public void IntersectWith(IEnumerable<TItem> other)
        {
            Modify(() => set.IntersectWith(other));
        }

        public void IntersectUnionWith(IEnumerable<TItem> other)
        {
            // Intersecting and then uniting leaves exactly the distinct items of other. Comparing
            // counts is enough because the first step can only remove and the second only add. For
            // example, {a,b} with other {b,c} drops to one item, so the first check flags it.
            // other is enumerated twice.
            var originalCount = set.Count;
            set.IntersectWith(other);
            var modified = originalCount != set.Count;

            set.UnionWith(other);
            modified = modified || (originalCount != set.Count);

            if (modified)
            {
                CollectionChanged.RaiseReset(this);
                PropertyChanged.Raise(() => Count);
            }
        }

        public bool IsProperSubsetOf(IEnumerable<TItem> other)
        {
            return set.IsProperSubsetOf(other);
        }

        public bool IsProperSupersetOf(IEnumerable<TItem> other)
        {
            return set.IsProperSupersetOf(other);
        }

        public bool IsSubsetOf(IEnumerable<TItem> other)
        {
            return set.IsSubsetOf(other);
        }

        public bool IsSupersetOf(IEnumerable<TItem> other)
        {
            return set.IsSupersetOf(other);
        }

        public bool Overlaps(IEnumerable<TItem> other)
        {
            return set.Overlaps(other);
        }

        public bool SetEquals(IEnumerable<TItem> other)
        {
            return set.SetEquals(other);
        }

        public void SymmetricExceptWith(IEnumerable<TItem> other)
        {
            Modify(() => set.SymmetricExceptWith(other));
        }

        public void UnionWith(IEnumerable<TItem> other)
        {
            Modify(() => set.UnionWith(other));
        }

        #endregion

        private void Modify(Action action)
        {
            int originalCount = set.Count;
            // The snapshot uses the same comparer, so SetEquals judges elements as the live set
            // does. Example: SymmetricExceptWith on {1,2} with {2,3} gives {1,3}. A Reset is
            // raised, but Count stays 2, so no Count change is sent.
            var original = new HashSet<TItem>(set, set.Comparer);
            action();

            // a Reset is raised only when the set's elements differ after the operation
            if (!set.SetEquals(original))
            {
                CollectionChanged.RaiseReset(this);
                if (originalCount != set.Count)
                {
                    PropertyChanged.Raise(() => Count);
                }
            }
        }

        public int Count
        {
            get { return set.Count; }
        }

        bool ICollection<TItem>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// The single store behind every member, assigned only in the constructors.
        /// </summary>
        private HashSet<TItem> set;

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }

}
