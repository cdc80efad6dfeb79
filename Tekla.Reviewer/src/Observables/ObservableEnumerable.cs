/*
 * Builds observable views over a source sequence. ObservableEnumerable watches three things: the
 * source's collection changes, property changes on each source element that implements
 * INotifyPropertyChanged, and property changes on extra dependency objects. Any of these becomes a
 * CollectionChanged event for the derived view. Events are queued and delivered later through the
 * application dispatcher, and they collapse into a Reset unless exactly one Add is pending.
 * ObservableGrouping wraps an ObservableCollection under a key and re-raises its events with
 * itself as sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Tekla.WPF;
using System.Windows.Threading;

namespace Tekla.Reviewer.Observables
{
    /// <summary>
    /// Observable container
    /// </summary>
    /// <remarks>
    /// CollectionChanged : Raised if any source collection, or source element (if can) raised a change notification.
    /// This means that a derived container can also raise this event when an item is not added or removed into source collection
    /// </remarks>
    internal abstract class ObservableEnumerable<TSource, TElement> : IObservableEnumerable<TElement>
    {
        /// <summary>
        /// Queue cap, which the dispatched callback also checks. Reaching it forces a Reset, so
        /// even two pending Adds become one Reset.
        /// </summary>
        private const int MaxChangeNotifications = 2;
        /// <summary>
        /// Shared instance, since a Reset carries no items; every collapsed notification reuses it.
        /// </summary>
        private static readonly NotifyCollectionChangedEventArgs ResetEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
        /// <summary>
        /// Backing delegate for the custom CollectionChanged accessors; it is invoked only from the
        /// dispatched callback.
        /// </summary>
        private NotifyCollectionChangedEventHandler containingCollectionChanged;
        private readonly IEnumerable<TSource> source;
        private readonly List<IDisposable> dependencies = new List<IDisposable>();
        /// <summary>
        /// Elements that currently hold OnSourceElementPropertyChanged, kept so
        /// ClearTrackedElements can detach them on Reset or Dispose. Only INotifyPropertyChanged
        /// elements are listed.
        /// </summary>
        private readonly List<TSource> trackedSourceElements = new List<TSource>();
        private readonly Queue<NotifyCollectionChangedEventArgs> changeNotifications = new Queue<NotifyCollectionChangedEventArgs> ();

        public ObservableEnumerable(IEnumerable<TSource> source, params object[] dependencies)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (dependencies == null)
                throw new ArgumentNullException("dependencies");

            this.source = source;

            // The returned registration is stored in dependencies so Dispose releases it along
            // with the dependency registrations. On Reset, OldItems is ignored: all tracked
            // handlers are dropped and the whole source is walked again to re-attach.
            this.dependencies.Add(source.AddCollectionChangedHandler((s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    ClearTrackedElements();
                    foreach (var element in source)
                        AddTrackedElement(element);
                }
                else
                {
                    if (e.OldItems != null)
                        foreach (TSource element in e.OldItems)
                            RemoveTrackedElement(element);
                    if (e.NewItems != null)
                        foreach (TSource element in e.NewItems)
                            AddTrackedElement(element);
                }

                // Tracking is updated first, so an override runs after element subscriptions match
                // the new source contents.
                OnSourceCollectionChanged(e);
            }));
            foreach (var element in source)
                AddTrackedElement(element);

            // Each dependency may be any object. Its property changes reach
            // OnDependencyPropertyChanged, which by default queues a Reset.
            foreach (var dependency in dependencies)
                this.dependencies.Add(dependency.AddPropertyChangedHandler(OnDependencyPropertyChanged));
        }

        public void Dispose()
        {
            dependencies.ForEach(i => i.Dispose());
            dependencies.Clear();
            ClearTrackedElements();
        }

        public abstract IEnumerator<TElement> GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Default for all three hooks: ignore the specific change and queue a Reset. Overrides can
        /// pass finer arguments to RaiseCollectionChanged(e).
        /// </summary>
        protected virtual void OnSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged();
        }

        protected virtual void OnSourceElementPropertyChanged(object sourceElement, PropertyChangedEventArgs e)
        {
            RaiseCollectionChanged();
        }

        protected virtual void OnDependencyPropertyChanged(object dependency, PropertyChangedEventArgs e)
        {
            RaiseCollectionChanged();
        }

        protected void RaiseCollectionChanged()
        {
            RaiseCollectionChanged(ResetEventArgs);
        }

        /// <summary>
        /// An empty queue means no callback is pending, so the first call enqueues and schedules
        /// one at Background priority. Later calls before it runs only enqueue, up to two. Example:
        /// Add, Add, Remove arrive; the queue holds two Adds, Remove is dropped, and the callback
        /// sees count 2 and raises one Reset. A single Add is delivered as is; a single Remove
        /// becomes a Reset.
        /// </summary>
        protected void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (changeNotifications.Count == 0)
            {
                // raise change notification asynchronously on UI thread
                changeNotifications.Enqueue(e);
                
                Application.Current.InvokeLater(() =>
                {
                    // if got multiple changes, then we replace it with reset
                    if (changeNotifications.Count >= MaxChangeNotifications ||
                        !changeNotifications.All(i => i.Action == NotifyCollectionChangedAction.Add))
                    {
                        // Clearing before raising empties the queue, so a change triggered by a
                        // handler schedules a fresh callback instead of being dropped.
                        changeNotifications.Clear();
                        containingCollectionChanged.Raise(this, ResetEventArgs);
                        return;
                    }

                    // only additions are queued, so they are raised one by one
                    while (changeNotifications.Count > 0)
                        containingCollectionChanged.Raise(this, changeNotifications.Dequeue());
                }, DispatcherPriority.Background);
            }
            else
            {
                if (changeNotifications.Count < MaxChangeNotifications)
                    changeNotifications.Enqueue(e);
            }
        }

        /// <summary>
        /// Detaches every tracked element, including those a Reset has already removed from the
        /// source, since the list, not the source, is walked.
        /// </summary>
        private void ClearTrackedElements()
        {
            foreach (var item in trackedSourceElements)
                item.RemovePropertyChangedHandler(OnSourceElementPropertyChanged);
            trackedSourceElements.Clear();
        }

        private void AddTrackedElement(TSource sourceElement)
        {
            if (sourceElement is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)sourceElement).AddPropertyChangedHandler(OnSourceElementPropertyChanged);
                trackedSourceElements.Add(sourceElement);
            }
        }

        private void RemoveTrackedElement(TSource sourceElement)
        {
            if (sourceElement is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)sourceElement).RemovePropertyChangedHandler(OnSourceElementPropertyChanged);
                // List.Remove drops only the first match, pairing one removal with each earlier
                // addition of the same element.
                trackedSourceElements.Remove(sourceElement);
            }
        }

        protected IEnumerable<TSource> Source
        {
            get
            {
                return source;
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { containingCollectionChanged += value; }
            remove { containingCollectionChanged -= value; }
        }
    }

    /// <summary>
    /// Group under a fixed key. Add, Remove and Clear go to the inner ObservableCollection, whose
    /// PropertyChanged and CollectionChanged are re-raised with the grouping as sender.
    /// </summary>
    internal class ObservableGrouping<TKey, TElement> : IObservableGrouping<TKey, TElement>
    {
        private readonly ObservableCollection<TElement> elements = new ObservableCollection<TElement>();

        public ObservableGrouping(TKey key)
        {
            Key = key;
            elements.AddPropertyChangedHandler((s, e) => RaiseExtensions.Raise(PropertyChanged, this, e));
            elements.AddCollectionChangedHandler((s, e) => CollectionChanged.Raise(this, e));
        }

        public void Dispose()
        {
        }

        public void Clear()
        {
            elements.Clear();
        }

        public void Add(TElement element)
        {
            elements.Add(element);
        }

        public void Remove(TElement element)
        {
            elements.Remove(element);
        }

        public IEnumerator<TElement> GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return elements.GetEnumerator();
        }

        public TKey Key { get; private set; }
        /// <summary>
        /// Read live from the inner collection, so it matches the contents at each call.
        /// </summary>
        public int Count { get { return elements.Count; } }

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
