using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Tekla.WPF {
    /// <summary>
    /// Represents a dynamic set of objects that provides notifications (for example: <see cref="INotifyPropertyChanged.PropertyChanged"/>) when items get added, changed or removed. All operations are delegated to an other instance (<see cref="Target"/>) or are otherwise ignored.
    /// </summary>
    /// <typeparam name="T">The type of source objects.</typeparam>
    [DebuggerDisplay("Count = {Count}")]
    public class ObservableSetProxy<T> : IObservableSet<T> {
        /// <summary>
        /// Adds an element to the current set.
        /// </summary>
        /// <param name="element">The element to add to the set.</param>
        /// <returns><value>true</value> if the element is added to the set; <value>false</value> if the element is already in the collection.</returns>
        public bool Add(T element) {
            // With no target the element is dropped, false is returned and no change event is
            // raised.
            return target != null && target.Add(element);
        }

        /// <summary>
        /// The collection form discards the set's bool result; like the public Add, it does nothing
        /// when no target is attached.
        /// </summary>
        void ICollection<T>.Add(T element) {
            if (target != null) target.Add(element);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="ObservableSet{T}"/>.
        /// </summary>
        /// <param name="element">The element to remove from the collection.</param>
        /// <returns>Value indicating if the element was found (and thus was removed).</returns>
        public bool Remove(T element) {
            // With no target nothing is removed, so the call reports false.
            return target != null && target.Remove(element);
        }

        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public void Clear() {
            if (target != null) target.Clear();
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="element">The element to locate in the collection.</param>
        /// <returns><value>true</value> if element is found in the collection; otherwise, false.</returns>
        public bool Contains(T element) {
            return target != null && target.Contains(element);
        }

        /// <summary>
        /// Copies the elements of the collection to an array, starting at a particular index.
        /// </summary>
        /// <param name="array">The one-dimensional array that is the destination of the elements copied from the collection. The array must have zero-based indexing.</param>
        /// <param name="arrayIndex">The zero-based index in the array at which copying begins.</param>
        public void CopyTo(T[] array, int arrayIndex) {
            if (target != null) target.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator{T}"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator() {
            // With no target this yields an empty sequence rather than null, so enumerating a
            // detached proxy is always valid.
            return target != null ? target.GetEnumerator() : Enumerable.Empty<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Removes all elements in the specified collection from the current set.
        /// </summary>
        /// <param name="other">The collection of items to remove from the set.</param>
        public void ExceptWith(IEnumerable<T> other) {
            if (target != null) target.ExceptWith(other);
        }

        public void IntersectWith(IEnumerable<T> other) {
            if (target != null) target.IntersectWith(other);
        }

        /// <summary>
        /// Forwarded like the other set operations; with no target it does nothing.
        /// </summary>
        public void IntersectUnionWith(IEnumerable<T> other) {
            if (target != null) target.IntersectUnionWith(other);
        }

        /// <summary>
        /// Determines whether the current set is a proper (strict) subset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set is a proper subset of other; otherwise, <value>false</value>.</returns>
        public bool IsProperSubsetOf(IEnumerable<T> other) {
            // With no target every set query returns false. This includes cases that an empty set
            // would answer with true, such as SetEquals or IsSubsetOf against an empty collection.
            return target != null && target.IsProperSubsetOf(other);
        }

        /// <summary>
        /// Determines whether the current set is a proper (strict) superset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set is a proper superset of other; otherwise, <value>false</value>.</returns>
        public bool IsProperSupersetOf(IEnumerable<T> other) {
            return target != null && target.IsProperSupersetOf(other);
        }

        /// <summary>
        /// Determines whether a set is a subset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set is a subset of other; otherwise, <value>false</value>.</returns>
        public bool IsSubsetOf(IEnumerable<T> other) {
            return target != null && target.IsSubsetOf(other);
        }

        /// <summary>
        /// Determines whether the current set is a superset of a specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set is a superset of other; otherwise, <value>false</value>.</returns>
        public bool IsSupersetOf(IEnumerable<T> other) {
            return target != null && target.IsSupersetOf(other);
        }

        /// <summary>
        /// Determines whether the current set overlaps with the specified collection.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set and other share at least one common element; otherwise, <value>false</value>.</returns>
        public bool Overlaps(IEnumerable<T> other) {
            return target != null && target.Overlaps(other);
        }

        /// <summary>
        /// Determines whether the current set and the specified collection contain the same elements.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        /// <returns><value>true</value> if the current set is equal to other; otherwise, <value>false</value>.</returns>
        public bool SetEquals(IEnumerable<T> other) {
            return target != null && target.SetEquals(other);
        }

        /// <summary>
        /// Modifies the current set so that it contains only elements that are present either in the current set or in the specified collection, but not both.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        public void SymmetricExceptWith(IEnumerable<T> other) {
            if (target != null) target.SymmetricExceptWith(other);
        }

        /// <summary>
        /// Modifies the current set so that it contains all elements that are present in the current set, in the specified collection, or in both.
        /// </summary>
        /// <param name="other">The collection to compare to the current set.</param>
        public void UnionWith(IEnumerable<T> other) {
            if (target != null) target.UnionWith(other);
        }

        /// <summary>
        /// Backing delegate for the custom event accessors below; it is only replaced as a whole,
        /// never mutated.
        /// </summary>
        PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Occurs when the value of a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            // This is a lock-free subscribe. A combined delegate is built from the value just read
            // and published only if the field still holds that value. If another thread changed it
            // in between, CompareExchange returns the newer value and the loop retries with it, so
            // no concurrent subscription is lost.
            add {
                var handler = propertyChanged;
                PropertyChangedEventHandler change;

                do {
                    change = handler;
                    var combination = (PropertyChangedEventHandler)Delegate.Combine(change, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, combination, change);
                }
                while(handler != change);
            }
            // Same retry loop for unsubscribing. Removing a handler that is not subscribed leaves
            // the delegate unchanged, and the loop ends after one pass.
            remove {
                var handler = propertyChanged;
                PropertyChangedEventHandler change;

                do {
                    change = handler;
                    var combination = (PropertyChangedEventHandler)Delegate.Remove(change, value);
                    handler = Interlocked.CompareExchange(ref propertyChanged, combination, change);
                }
                while(handler != change);
            }
        }

        /// <summary>
        /// Backing delegate for CollectionChanged, updated with the same compare-and-swap pattern
        /// as PropertyChanged.
        /// </summary>
        NotifyCollectionChangedEventHandler collectionChanged;

        /// <summary>
        /// Occurs when a change to the current set occurs.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged {
            add {
                var handler = collectionChanged;
                NotifyCollectionChangedEventHandler change;

                do {
                    change = handler;
                    var combination = (NotifyCollectionChangedEventHandler)Delegate.Combine(change, value);
                    handler = Interlocked.CompareExchange(ref collectionChanged, combination, change);
                }
                while(handler != change);
            }
            remove {
                var handler = collectionChanged;
                NotifyCollectionChangedEventHandler change;

                do {
                    change = handler;
                    var combination = (NotifyCollectionChangedEventHandler)Delegate.Remove(change, value);
                    handler = Interlocked.CompareExchange(ref collectionChanged, combination, change);
                }
                while(handler != change);
            }
        }

        /// <summary>
        /// Null means detached. Every member then behaves as an empty, read-only-false set that
        /// ignores changes.
        /// </summary>
        IObservableSet<T> target;

        /// <summary>
        /// Re-raised with the proxy as sender, so listeners never see which target produced the
        /// change and do not need to follow target swaps.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            propertyChanged.Raise(this, e);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            collectionChanged.Raise(this, e);
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public int Count { get { return target != null ? target.Count : 0; } }

        /// <summary>
        /// Reports false when no target is attached.
        /// </summary>
        bool ICollection<T>.IsReadOnly { get { return target != null && target.IsReadOnly; } }

        /// <summary>
        /// Gets or sets the current target.
        /// </summary>
        public IObservableSet<T> Target {
            get { return target; }
            set {
                // Assigning the current target again is a no-op and raises no events.
                if(value != target) {
                    // Unhook from the old target first, so its later changes stop reaching this
                    // proxy's listeners.
                    if(target != null) {
                        target.PropertyChanged -= OnPropertyChanged;
                        target.CollectionChanged -= OnCollectionChanged;
                    }

                    target = value;

                    if(target != null) {
                        // Subscribe only after the field is set, so forwarded events already see
                        // the new target through Count and enumeration.
                        target.CollectionChanged += OnCollectionChanged;
                        target.PropertyChanged += OnPropertyChanged;
                    }

                    // The contents may differ entirely after a swap, so one reset is raised
                    // instead of per-item changes. Count is announced afterwards because it is
                    // read from the new target.
                    collectionChanged.RaiseReset(this);
                    propertyChanged.Raise(_ => Count);
                }
            }
        }
    }
}
