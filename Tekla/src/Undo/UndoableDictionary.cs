/*
 * Adds snapshot undo and redo to a Dictionary, where each snapshot is an array of its key/value
 * pairs. Save pushes a snapshot onto past, and Undo and Redo swap snapshots between past and
 * future. Restoring clears the dictionary and adds the pairs back one by one, keeping the comparer
 * it was built with.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Undo
{
    public class UndoableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IUndo
    {
        /// <summary>
        /// Snapshots copy the pairs, not the objects their values refer to, so a change made inside
        /// a reference-type value is not undone.
        /// </summary>
        private readonly Stack<KeyValuePair<TKey, TValue>[]> past = new Stack<KeyValuePair<TKey, TValue>[]>();
        private readonly Stack<KeyValuePair<TKey, TValue>[]> future = new Stack<KeyValuePair<TKey, TValue>[]>();

        public UndoableDictionary()
        {
        }
        public UndoableDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }
        public UndoableDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
        public UndoableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
            : base(dictionary, comparer)
        {
        }

        public void Undo()
        {
            if (CanUndo)
            {
                future.Push(this.ToArray());

                Clear();
                // Add cannot meet a duplicate key here, because the pairs came from this
                // dictionary under the same comparer.
                foreach (var item in past.Pop())
                    Add(item.Key, item.Value);
            }
            else throw new InvalidOperationException();
        }
        public void Redo()
        {
            if (CanRedo)
            {
                past.Push(this.ToArray());

                Clear();
                foreach (var item in future.Pop())
                    Add(item.Key, item.Value);
            }
            else throw new InvalidOperationException();
        }
        public void Save()
        {
            past.Push(this.ToArray());
            // A new save makes the redo snapshots unreachable, so they are dropped.
            future.Clear();
        }
        public void TrimUndoHistory(int maximumUndoHistoryLength)
        {
            past.Trim(maximumUndoHistoryLength);
            future.Trim(maximumUndoHistoryLength);
        }
        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture)
        {
            past.Discard(stepsInPast);
            future.Discard(stepsInFuture);
        }

        public bool CanUndo { get { return past.Count > 0; } }
        public bool CanRedo { get { return future.Count > 0; } }
        public bool CanSave { get { return true; } }
    }
}
