/*
 * Forwards collection operations to a swappable target and re-raises the target's change events
 * with itself as sender, so bindings can stay attached while the underlying collection is
 * replaced. With no target, reads report an empty collection and writes do nothing. Assigning
 * Target moves the event subscriptions to the new target and then announces a Reset and a Count
 * change.
 */
namespace Tekla.WPF
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;

    public class ObservableCollectionProxy<T> : IObservableCollection<T>
    {
        public void Add(T element)
        {
            if (target != null)
            {
                target.Add(element);
            }
        }

        public bool Remove(T element)
        {
            return target != null ? target.Remove(element) : false;
        }

        public void Clear()
        {
            if (target != null)
            {
                target.Clear();
            }
        }

        public bool Contains(T element)
        {
            return target != null ? target.Contains(element) : false;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            if (target != null)
            {
                target.CopyTo(array, arrayIndex);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return target != null ? target.GetEnumerator() : Enumerable.Empty<T>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Passes the target's arguments to this proxy's own PropertyChanged, with the proxy as the
        /// sender argument.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged.Raise(this, e);
        }

        /// <summary>
        /// Re-raises with the proxy as sender. Raise swallows any exception from a handler.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged.Raise(this, e);
        }

        public int Count
        {
            get { return target != null ? target.Count : 0; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return target != null ? target.IsReadOnly : false; }
        }

        private IObservableCollection<T> target;
        public IObservableCollection<T> Target
        {
            get { return target; }
            set
            {
                // Assigning the same target again raises nothing. The old target is detached
                // first, so events from only one collection are forwarded. A Reset follows because
                // every item may differ, even when the new value is null.
                if (value != target)
                {
                    if (target != null)
                    {
                        target.PropertyChanged -= OnPropertyChanged;
                        target.CollectionChanged -= OnCollectionChanged;
                    }
                    target = value;
                    if (target != null)
                    {
                        target.CollectionChanged += OnCollectionChanged;
                        target.PropertyChanged += OnPropertyChanged;
                    }
                    CollectionChanged.RaiseReset(this);
                    PropertyChanged.Raise(() => Count);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
