/*
 * Keeps the items in a list, for order, and in an identifier index, for lookup, both guarded by
 * one lock together with three change sets. Add, Remove and item property changes update those
 * sets. Reset, reached through Clear or a loading subclass, replaces everything and empties the
 * sets, and AcceptChanges empties them after a save. Each change raises Changed with the added,
 * removed or changed items, then the matching collection event. Readers get copied arrays or
 * lists, so an enumeration already in progress never sees a later change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// An in-memory library of primitives keyed by identifier, in the order they were added. It
    /// tracks what was added, removed and modified since it was loaded, and raises both
    /// <see cref="Changed"/> and <see cref="CollectionChanged"/>; events are raised outside the lock.
    /// </summary>
    public class Library<T> : ILibrary<T>, INotifyCollectionChanged where T : Primitive
    {
        private readonly object sync = new object();
        private readonly List<T> items = new List<T>();
        /// <summary>
        /// Identifiers match ignoring case, so "A1" and "a1" name the same item.
        /// </summary>
        private readonly Dictionary<string, T> index = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Items added since the last load or save; property changes on them do not also mark them
        /// modified.
        /// </summary>
        private readonly HashSet<T> added = new HashSet<T>();
        private readonly HashSet<T> removed = new HashSet<T>();
        private readonly HashSet<T> modified = new HashSet<T>();
        private DateTime lastChanged = DateTime.UtcNow;

        public event EventHandler<LibraryChangedEventArgs<T>> Changed;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Adds the primitive; one with the same identifier is replaced.
        /// </summary>
        public virtual void Add(T primitive)
        {
            Require.ArgumentNotNull(primitive, "primitive");
            Require.ArgumentIdentifierNotNullOrEmpty(primitive, "primitive");
            T old;
            int position;
            lock (sync)
            {
                position = index.TryGetValue(primitive.Identifier, out old) ? items.IndexOf(old) : -1;
                // Adding the very instance already stored changes nothing and raises no events.
                if (old == primitive)
                    return;
                if (old != null)
                {
                    // The replaced item is unsubscribed and the new one takes its position; the
                    // replaced item is not recorded in removed.
                    Detach(old);
                    items[position] = primitive;
                }
                else
                {
                    items.Add(primitive);
                }
                index[primitive.Identifier] = primitive;
                // An instance removed earlier and then added again leaves removed and counts as
                // added.
                removed.Remove(primitive);
                added.Add(primitive);
                Attach(primitive);
                lastChanged = DateTime.UtcNow;
            }

            // Built from old and position as captured under the lock. A replace reports the old
            // item as removed in Changed, and as a Replace at its position in the collection
            // event.
            Changed.Raise(this, new LibraryChangedEventArgs<T>(added: new[] { primitive }, removed: old == null ? null : new[] { old }));
            Notify(old == null
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, primitive)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, primitive, old, position));
        }

        public virtual void Remove(T primitive)
        {
            Require.ArgumentNotNull(primitive, "primitive");
            T item;
            int position;
            lock (sync)
            {
                // Lookup is by identifier, so another instance with the same identifier removes
                // the stored one. A null or unknown identifier returns silently.
                if (primitive.Identifier == null || !index.TryGetValue(primitive.Identifier, out item))
                    return;
                position = items.IndexOf(item);
                items.RemoveAt(position);
                index.Remove(item.Identifier);
                Detach(item);
                // An item added since the last load or save simply drops out of added; otherwise
                // it is remembered in removed for the next save.
                if (!added.Remove(item))
                    removed.Add(item);
                modified.Remove(item);
                lastChanged = DateTime.UtcNow;
            }

            Changed.Raise(this, new LibraryChangedEventArgs<T>(removed: new[] { item }));
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, position));
        }

        public T this[string identifier]
        {
            get
            {
                T item;
                lock (sync)
                {
                    // A null identifier gives null here, since the dictionary would throw on a
                    // null key.
                    return identifier != null && index.TryGetValue(identifier, out item) ? item : null;
                }
            }
        }

        public int Count
        {
            get { lock (sync) return items.Count; }
        }

        public DateTime LastChanged
        {
            get { lock (sync) return lastChanged; }
        }

        public IEnumerable<T> AddedPrimitives
        {
            get { lock (sync) return added.ToArray(); }
        }

        public IEnumerable<T> RemovedPrimitives
        {
            get { lock (sync) return removed.ToArray(); }
        }

        public IEnumerable<T> ModifiedPrimitives
        {
            get { lock (sync) return modified.ToArray(); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (sync)
            {
                // Enumerates a copy, so callers may add or remove while iterating.
                return items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Empties the library and forgets what changed.
        /// </summary>
        public void Clear()
        {
            Reset(Enumerable.Empty<T>());
        }

        /// <summary>
        /// Replaces the whole content, as after loading, and raises a reset.
        /// </summary>
        protected void Reset(IEnumerable<T> primitives)
        {
            T[] old;
            lock (sync)
            {
                old = items.ToArray();
                foreach (var item in old)
                    Detach(item);
                items.Clear();
                index.Clear();
                foreach (var item in primitives)
                {
                    // Of several items with one identifier, only the first is kept.
                    if (index.ContainsKey(item.Identifier))
                        continue;
                    items.Add(item);
                    index[item.Identifier] = item;
                    Attach(item);
                }
                added.Clear();
                removed.Clear();
                modified.Clear();
                lastChanged = DateTime.UtcNow;
            }

            // Changed lists every new item as added and every previous item as removed.
            Changed.Raise(this, new LibraryChangedEventArgs<T>(added: this.ToArray(), removed: old));
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Forgets what was added, removed and modified, as after saving.
        /// </summary>
        protected void AcceptChanges()
        {
            // LastChanged stays as it was; only the change sets are cleared.
            lock (sync)
            {
                added.Clear();
                removed.Clear();
                modified.Clear();
            }
        }

        private void Notify(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }

        private void Attach(T item)
        {
            item.PropertyChanged += OnItemPropertyChanged;
        }

        private void Detach(T item)
        {
            item.PropertyChanged -= OnItemPropertyChanged;
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = (T)sender;
            lock (sync)
            {
                // Property changes on an item added since the last save keep it only in added.
                if (!added.Contains(item))
                    modified.Add(item);
                lastChanged = DateTime.UtcNow;
            }

            Changed.Raise(this, new LibraryChangedEventArgs<T>(changed: new[] { item }));
        }
    }
}
