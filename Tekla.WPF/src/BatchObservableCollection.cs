namespace Tekla.WPF
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    using Tekla.WPF.AttachedBehaviors;

    /// <summary>
    /// Represents a <code>ObservableCollection&lt;T&gt;</code> that supports batching of collection changes.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class does not support multi-threading.
    /// </para>
    /// </remarks>
    /// <seealso href="http://brightsideofnews.com/2011/12/21/batching-changes-in-observablecollection/"/>
    /// <seealso href="https://social.msdn.microsoft.com/Forums/expression/en-US/aab89e99-5f38-4959-9660-54f932b4a050"/>
    [DebuggerDisplay("Count = {Count}")]
    public class BatchObservableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <c>BatchObservableCollection</c> class.
        /// </summary>
        public BatchObservableCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>BatchObservableCollection</c> class that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">Specifies the collection whose elements are copied to the new collection.</param>
        public BatchObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>BatchObservableCollection</c> class that contains elements copied from the specified list.
        /// </summary>
        /// <param name="list">Specifies the list whose elements are copied to the new collection.</param>
        public BatchObservableCollection(IList<T> list) : base(list)
        {
        }

        /// <summary>
        /// Raises the event that indicates the collection has changed, but batches multiple changes into one single update event.
        /// </summary>
        /// <param name="e">Contains information about the change.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // At most 10 changes are stored; once the list is full, later changes are dropped,
            // because that state already forces a Reset.
            if (this.changes.Count < MaxChangeCount)
                this.changes.Add(e);
            // Only the first change in a batch schedules a flush at Background priority; later
            // changes are collected until it runs. Application.Current must exist for this.
            if (this.changes.Count == 1)
                Application.Current.InvokeLater(this.RaiseCollectionChanged, DispatcherPriority.Background);
        }

        private const int MaxChangeCount = 10;

        private readonly List<NotifyCollectionChangedEventArgs> changes = new List<NotifyCollectionChangedEventArgs>();

        private static readonly NotifyCollectionChangedEventArgs ResetEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        private void RaiseCollectionChanged()
        {
            // Stored changes are replayed one by one; otherwise a single Reset tells listeners to
            // reread the whole collection.
            if (this.CanRaiseCollectionChanges())
                foreach (var change in this.changes)
                    base.OnCollectionChanged(change);
            else
                base.OnCollectionChanged(BatchObservableCollection<T>.ResetEventArgs);
            // Clearing the list lets the next change schedule a new flush.
            this.changes.Clear();
        }

        private bool CanRaiseCollectionChanges()
        {
            // A single change of any kind, or up to 9 Add changes, can be replayed as-is. A mix of
            // actions, or 10 changes, falls back to Reset. For example, an Add followed by a
            // Remove sends Reset.
            if (this.changes.Count == 1)
                return true;
            if (this.changes.Count < MaxChangeCount)
                return this.changes.All(change => change.Action == NotifyCollectionChangedAction.Add);
            return false;
        }
    }
}
