/*
 * Adds snapshot undo and redo to an ObservableBasket, keeping full copies of its contents on past
 * and future stacks and restoring them through Replace. After every change to either stack it
 * raises property-change notifications for CanUndo and CanRedo, so anything bound to those flags
 * follows the history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.ObservableCollections;

namespace Tekla.Undo
{
    public class UndoableObservableBasket<TValue> : ObservableBasket<TValue>, IUndo
    {
        private readonly Stack<TValue[]> past = new Stack<TValue[]>();
        private readonly Stack<TValue[]> future = new Stack<TValue[]>();

        public UndoableObservableBasket()
        {
        }
        public UndoableObservableBasket(TValue[] values)
            : base(values)
        {
        }

        public virtual void Undo()
        {
            if (CanUndo)
            {
                future.Push(this.ToArray());
                Replace(past.Pop());

                // Raised after both stacks have changed, so handlers read the new values. Both are
                // raised because one pop and one push can flip either flag.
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
            // Save can turn CanRedo from true to false by emptying future, which is why it
            // notifies as well.
            future.Clear();

            RaisePropertyChanged("CanUndo");
            RaisePropertyChanged("CanRedo");
        }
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
        /// <summary>
        /// CanSave is constant, so no notification is raised for it.
        /// </summary>
        public bool CanSave { get { return true; } }
    }
}
