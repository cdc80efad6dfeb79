/*
 * Tracks hidden, selected and highlighted status for items of type T, and enumerating it yields
 * those items. Each status has set, clear, toggle and replace operations for batches, plus a
 * filtered view and its complement. SetState, GetState and WhereState work with the combined
 * VisualState value.
 */
using System;
using System.Collections.Generic;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public interface IVisualState<T> : IEnumerable<T>
    {
        void Hide(IEnumerable<T> objects);

        void Unhide(IEnumerable<T> objects);

        void ToggleHidden(IEnumerable<T> objects);

        void ReplaceHidden(IEnumerable<T> objects);

        void Select(IEnumerable<T> objects);

        void Unselect(IEnumerable<T> objects);

        void ToggleSelected(IEnumerable<T> objects);

        void ReplaceSelected(IEnumerable<T> objects);

        void Highlight(IEnumerable<T> objects);

        void Unhighlight(IEnumerable<T> objects);

        void ToggleHighlighted(IEnumerable<T> objects);

        void ReplaceHighlighted(IEnumerable<T> objects);

        void SetState(VisualState state, IEnumerable<T> objects);

        /// <summary>
        /// The bool result tells whether a state came back for this single object; the batch
        /// overload returns pairs instead.
        /// </summary>
        bool GetState(T @object, out VisualState state);

        IEnumerable<KeyValuePair<T, VisualState>> GetState(IEnumerable<T> objects);

        IEnumerable<T> WhereState(Func<VisualState, bool> predicate);

        IEnumerable<T> Hidden { get; }

        IEnumerable<T> Visible { get; }

        IEnumerable<T> Selected { get; }

        IEnumerable<T> Unselected { get; }

        IEnumerable<T> Highlighted { get; }

        IEnumerable<T> Unhighlighted { get; }
    }
}
