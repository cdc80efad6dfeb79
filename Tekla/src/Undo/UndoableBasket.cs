/*
 * Gives a Basket snapshot-based undo and redo. Save pushes a copy of the whole contents onto past
 * and clears future. Undo or Redo push the current contents onto the opposite stack, then restore
 * the top snapshot through Replace. Nothing is recorded automatically, so callers must Save before
 * each change they want to undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Collections;

namespace Tekla.Undo
{
    public class UndoableBasket<TValue> : Basket<TValue>, IUndo
    {
        private readonly Stack<TValue[]> past = new Stack<TValue[]>();
        private readonly Stack<TValue[]> future = new Stack<TValue[]>();

        public UndoableBasket()
        {
        }
        public UndoableBasket(TValue[] values)
            : base(values)
        {
        }

        public virtual void Undo()
        {
            if (CanUndo)
            {
                // Example: with contents {a}, Save, then add b. Undo pushes {a,b} to future and
                // restores {a}, and Redo restores {a,b}.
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
