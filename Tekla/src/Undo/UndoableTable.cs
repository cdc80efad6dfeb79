/*
 * Gives a Table snapshot-based undo and redo, where each snapshot is an array of its values. Save
 * pushes one onto past and clears future. Undo or Redo push the current values onto the opposite
 * stack before restoring the popped snapshot through Replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Collections;

namespace Tekla.Undo
{
    public class UndoableTable<TKey, TValue> : Table<TKey, TValue>, IUndo
    {
        /// <summary>
        /// The newest snapshot is on top of each stack, and snapshots hold the values themselves,
        /// not copies of them.
        /// </summary>
        private readonly Stack<TValue[]> past = new Stack<TValue[]>();
        private readonly Stack<TValue[]> future = new Stack<TValue[]>();

        public UndoableTable(Func<TValue, TKey> keySelector)
            : base(keySelector)
        {
        }
        public UndoableTable(Func<TValue, TKey> keySelector, TValue[] values)
            : base(keySelector, values)
        {
        }

        /// <summary>
        /// Throws InvalidOperationException when there is nothing to undo, instead of doing
        /// nothing.
        /// </summary>
        public virtual void Undo()
        {
            if (CanUndo)
            {
                future.Push(this.ToArray());
                Replace(past.Pop());
            }
            else throw new InvalidOperationException();
        }
        public virtual void Redo()
        {
            if (CanRedo)
            {
                past.Push(this.ToArray());
                Replace(future.Pop());
            }
            else throw new InvalidOperationException();
        }
        public virtual void Save()
        {
            // Saving after an Undo discards the redo history.
            past.Push(this.ToArray());
            future.Clear();
        }
        public virtual void TrimUndoHistory(int maximumUndoHistoryLength)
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
