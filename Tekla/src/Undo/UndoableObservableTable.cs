/*
 * Adds snapshot undo and redo to an ObservableTable and reports CanUndo and CanRedo changes to
 * listeners. Save pushes an array of the current values onto past and clears future. Undo and Redo
 * push the current values onto the opposite stack, restore the popped array through Replace, and
 * then raise both notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.ObservableCollections;

namespace Tekla.Undo
{
    public class UndoableObservableTable<TKey, TValue> : ObservableTable<TKey, TValue>, IUndo
    {
        /// <summary>
        /// Snapshots hold values only; no keys are stored in the history, and each value is shared
        /// with the table rather than copied.
        /// </summary>
        private readonly Stack<TValue[]> past = new Stack<TValue[]>();
        private readonly Stack<TValue[]> future = new Stack<TValue[]>();

        /// <summary>
        /// The key selector goes to the base table; the history stacks do not use it.
        /// </summary>
        public UndoableObservableTable(Func<TValue, TKey> keySelector)
            : base(keySelector)
        {
        }
        public UndoableObservableTable(Func<TValue, TKey> keySelector, TValue[] values)
            : base(keySelector, values)
        {
        }

        public virtual void Undo()
        {
            if (CanUndo)
            {
                future.Push(this.ToArray());
                // Example: with values [x] saved, add y and then Undo. [x,y] is pushed to future
                // and [x] is restored, and the notifications report CanUndo false and CanRedo
                // true.
                Replace(past.Pop());

                RaisePropertyChanged("CanUndo");
                RaisePropertyChanged("CanRedo");
            }
            else throw new InvalidOperationException();
        }
        public virtual void Redo()
        {
            if (CanRedo)
            {
                past.Push(this.ToArray());
                Replace(future.Pop());

                RaisePropertyChanged("CanUndo");
                RaisePropertyChanged("CanRedo");
            }
            else throw new InvalidOperationException();
        }
        public virtual void Save()
        {
            past.Push(this.ToArray());
            future.Clear();

            RaisePropertyChanged("CanUndo");
            RaisePropertyChanged("CanRedo");
        }
        /// <summary>
        /// Trimming can empty a stack, so both flags are announced again.
        /// </summary>
        public virtual void TrimUndoHistory(int maximumUndoHistoryLength)
        {
            past.Trim(maximumUndoHistoryLength);
            future.Trim(maximumUndoHistoryLength);

            RaisePropertyChanged("CanUndo");
            RaisePropertyChanged("CanRedo");
        }
        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture)
        {
            past.Discard(stepsInPast);
            future.Discard(stepsInFuture);

            RaisePropertyChanged("CanUndo");
            RaisePropertyChanged("CanRedo");
        }

        public bool CanUndo { get { return past.Count > 0; } }
        public bool CanRedo { get { return future.Count > 0; } }
        public bool CanSave { get { return true; } }
    }
}
