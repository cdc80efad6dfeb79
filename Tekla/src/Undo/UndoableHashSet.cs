/*
 * Adds snapshot undo and redo to a HashSet. Save copies its elements onto past and clears future.
 * Undo and Redo push the current elements onto the other stack, then refill the set from the
 * popped snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Undo
{
    public class UndoableHashSet<TValue> : HashSet<TValue>, IUndo
    {
        private readonly Stack<TValue[]> past = new Stack<TValue[]>();
        private readonly Stack<TValue[]> future = new Stack<TValue[]>();

        public UndoableHashSet()
        {
        }

        public UndoableHashSet(IEnumerable<TValue> collection) : base(collection)
        {
        }

        public UndoableHashSet(IEqualityComparer<TValue> comparer) : base(comparer)
        {
        }

        public UndoableHashSet(IEnumerable<TValue> collection, IEqualityComparer<TValue> comparer) : base(collection, comparer)
        {
        }

        public void Undo()
        {
            if (CanUndo)
            {
                future.Push(this.ToArray());

                Clear();
                // Clear followed by UnionWith rebuilds the set with its own comparer, so the order
                // inside the snapshot does not matter.
                UnionWith(past.Pop());
            }
            else throw new InvalidOperationException();
        }
        public void Redo()
        {
            if (CanRedo)
            {
                past.Push(this.ToArray());

                Clear();
                UnionWith(future.Pop());
            }
            else throw new InvalidOperationException();
        }
        public void Save()
        {
            past.Push(this.ToArray());
            // Clearing future means a change saved after an Undo discards everything that could
            // have been redone.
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

        /// <summary>
        /// Undo and Redo throw InvalidOperationException when these are false, so check them first.
        /// </summary>
        public bool CanUndo { get { return past.Count > 0; } }
        public bool CanRedo { get { return future.Count > 0; } }
        public bool CanSave { get { return true; } }
    }
}
