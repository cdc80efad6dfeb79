/*
 * Extends Basket with change events: PropertyChanged for Count, and CollectionModified listing
 * added and removed items. Single-item Add and Remove raise both events only when the base call
 * reports a change. Array operations and Clear go through RaiseEvents, which snapshots the
 * contents only if CollectionModified has subscribers and reports the difference afterwards. Each
 * public override routes to the base method, either directly or through a private helper.
 */
namespace Tekla.ObservableCollections
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class ObservableBasket<TValue> : Tekla.Collections.Basket<TValue>, IObservableEnumerable<TValue>
    {
        public ObservableBasket() { }

        public ObservableBasket(TValue[] values) : base(values) { }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CollectionModifiedEventArgs<TValue>> CollectionModified;

        public override void Clear()
        {
            RaiseEvents(() => ClearInternal());
        }

        public override bool Add(TValue value)
        {
            if (base.Add(value))
            {
                // Count's notification comes before the collection event, the same order used by
                // Remove.
                this.PropertyChanged.Raise(_ => this.Count);
                this.RaiseCollectionModified(new TValue[] { value }, null);
                return true;
            }

            return false;
        }

        public override void Add(TValue[] values)
        {
            RaiseEvents(() => AddInternal(values));
        }

        public override bool Remove(TValue value)
        {
            if (base.Remove(value))
            {
                this.PropertyChanged.Raise(_ => this.Count);
                this.RaiseCollectionModified(null, new TValue[] { value });
                return true;
            }

            return false;
        }

        public override void Remove(TValue[] values)
        {
            RaiseEvents(() => RemoveInternal(values));
        }

        public override void Replace(TValue[] values)
        {
            RaiseEvents(() => ReplaceInternal(values));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged.Raise(this, propertyName);
        }

        protected void RaiseCollectionModified(TValue[] added, TValue[] removed)
        {
            this.CollectionModified.Raise(this, new CollectionModifiedEventArgs<TValue>(added, removed));
        }

        protected void RaiseEvents(Action modifyCollection)
        {
            // The count is taken before the change, so the Count notification fires only when the
            // size differs. For example, replacing three items with three others raises only
            // CollectionModified.
            int count = this.Count;

            // The O(n) snapshot is skipped when nobody listens for collection changes.
            if (this.CollectionModified != null)
            {
                TValue[] original = this.ToArray();
                modifyCollection();
                // With subscribers present, the event fires for every call, even when the computed
                // difference is empty.
                this.CollectionModified(this, CollectionModifiedEventArgs<TValue>.FromDifference(original, this));
            }
            else
            {
                modifyCollection();
            }

            if (count != this.Count)
            {
                this.PropertyChanged.Raise(_ => this.Count);
            }
        }

        private void ClearInternal()
        {
            base.Clear();
        }

        private void AddInternal(TValue[] values)
        {
            base.Add(values);
        }

        private void RemoveInternal(TValue[] values)
        {
            base.Remove(values);
        }

        private void ReplaceInternal(TValue[] values)
        {
            base.Replace(values);
        }
    }
}
