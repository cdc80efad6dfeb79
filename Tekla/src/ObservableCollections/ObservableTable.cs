/*
 * A keyed table that reports its changes through CollectionModified, with the added and removed
 * values, and through PropertyChanged for Count when the count moves. Single-value Add and Remove
 * report the value directly and only when the base table says it changed. Bulk operations go
 * through RaiseEvents, which snapshots the contents, runs the base operation and reports the
 * difference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tekla.Collections;

namespace Tekla.ObservableCollections
{
    public class ObservableTable<TKey, TValue>
        : Table<TKey, TValue>,
            IObservableEnumerable<TValue>
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<CollectionModifiedEventArgs<TValue>> CollectionModified;

        #endregion

        #region Constructors

        public ObservableTable(
            Func<TValue, TKey> keySelector
            ) :
                base(keySelector)
        {
            return;
        }

        public ObservableTable(
            Func<TValue, TKey> keySelector,
            TValue[] values
            ) :
                base(keySelector, values)
        {
            return;
        }

        #endregion

        #region Collection Modification

        public override void Clear()
        {
            // Clearing an empty table still raises CollectionModified with empty lists when there
            // are subscribers, but no Count change.
            RaiseEvents(
                modifyCollection:
                    () =>
                        {
                            base.Clear();
                        }
                );
        }

        public override bool Add(TValue value)
        {
            // Count is raised before CollectionModified here, while RaiseEvents raises them in the
            // opposite order; a value the base table rejects raises nothing.
            if (base.Add(value))
            {
                RaisePropertyChanged("Count");
                RaiseCollectionModified(new TValue[] { value }, null);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Add(TValue[] values)
        {
            RaiseEvents(
                modifyCollection:
                    () =>
                        {
                            base.Add(values);
                        });
        }

        public override bool Remove(TValue value)
        {
            if (base.Remove(value))
            {
                RaisePropertyChanged("Count");
                RaiseCollectionModified(null, new TValue[] { value });
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void Remove(TValue[] values)
        {
            RaiseEvents(
                modifyCollection:
                    () =>
                        {
                            base.Remove(values);
                        });
        }

        /// <summary>
        /// A Replace that keeps the same size reports the differing values as added and removed,
        /// but raises no Count change.
        /// </summary>
        public override void Replace(TValue[] values)
        {
            RaiseEvents(
                modifyCollection:
                    () =>
                        {
                            base.Replace(values);
                        });
        }

        #endregion

        #region Protected Members

        protected void RaisePropertyChanged(
            string propertyName
            )
        {
            PropertyChanged.Raise(this, propertyName);
        }

        protected void RaiseCollectionModified(
            TValue[] added,
            TValue[] removed
            )
        {
            CollectionModified.Raise(this, new CollectionModifiedEventArgs<TValue>(added, removed));
        }

        protected void RaiseEvents(
            Action modifyCollection
            )
        {
            // Count is taken before the change so that Count is reported only when it actually
            // moved.
            int startCount = this.Count;

            // The snapshot and the diff happen only when someone listens; the diff compares values
            // with default equality, not by key.
            if (CollectionModified != null)
            {
                var originalValues = this.ToArray();

                modifyCollection();

                // The table itself is diffed after the change, and FromDifference materializes the
                // result at once, so the event holds a fixed snapshot.
                CollectionModified.Raise(this, CollectionModifiedEventArgs<TValue>.FromDifference(originalValues, this));
            }
            else
            {
                modifyCollection();
            }

            if (startCount != this.Count)
            {
                RaisePropertyChanged("Count");
            }
        }

        #endregion
    }
}
