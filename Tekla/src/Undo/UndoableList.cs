/*
 * Adds snapshot undo and redo to a List by storing full copies of it as arrays. Save pushes a copy
 * onto past and clears future. Undo or Redo swap the current contents with the top of the opposite
 * stack.
 */
using System;
using System.Collections.Generic;

namespace Tekla.Undo
{
    public class UndoableList<T> : List<T>, IUndo
    {
        private readonly Stack<T[]> past = new Stack<T[]>();
        private readonly Stack<T[]> future = new Stack<T[]>();

        public UndoableList()
        {
        }

        public UndoableList(IEnumerable<T> collection) : base(collection)
        {
        }

        public void Undo()
        {
            if (CanUndo)
            {
                future.Push(ToArray());
                Clear();
                // AddRange restores elements in their saved order. For example, saving [1,2] and
                // then undoing [1,2,3] gives back [1,2], with [1,2,3] left on future.
                AddRange(past.Pop());
            }
            else throw new InvalidOperationException();
        }
        public void Redo()
        {
            if (CanRedo)
            {
                past.Push(ToArray());
                Clear();
                AddRange(future.Pop());
            }
            else throw new InvalidOperationException();
        }
        public void Save()
        {
            past.Push(ToArray());
            future.Clear();
        }
        /// <summary>
        /// The same limit is applied to both stacks.
        /// </summary>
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
