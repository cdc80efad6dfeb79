/*
 * Turns hide, select and highlight requests into flag operations on VisualState and runs them all
 * through one path. Change and Replace only work out target states, Apply compares them with the
 * current ones, and the derived class owns the storage: it answers GetState, WhereState and
 * enumeration, and is told of writes through ModifyState. The derived state is written before
 * Changed is raised, so handlers that query the collection already see the new flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Common part of the workspace collections: each operation works out the new state of every
    /// tracked item, hands the items whose state changes to ModifyState grouped by new state, and
    /// reports them in one VisualStateChangedEventArgs. Untracked items are skipped.
    /// </summary>
    internal abstract class WorkspaceVisualState<T> : IVisualState<T>
    {
        public event EventHandler<ChangedEventArgs> Changed;

        /// <summary>
        /// Returns false for an item the collection does not track; every operation here uses that
        /// to skip such items.
        /// </summary>
        public abstract bool GetState(T item, out VisualState state);

        public abstract IEnumerable<T> WhereState(Func<VisualState, bool> predicate);

        public abstract IEnumerator<T> GetEnumerator();

        /// <summary>
        /// Applies the state to the items and stores it.
        /// </summary>
        protected abstract void ModifyState(VisualState state, IEnumerable<T> items);

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The Change variants clear, set or flip one flag and keep the rest; for example, hiding
        /// an item in Visible|Selected leaves it Selected.
        /// </summary>
        public void Hide(IEnumerable<T> objects) { Change(objects, s => s & ~VisualState.Visible); }

        public void Unhide(IEnumerable<T> objects) { Change(objects, s => s | VisualState.Visible); }

        public void ToggleHidden(IEnumerable<T> objects) { Change(objects, s => s ^ VisualState.Visible); }

        /// <summary>
        /// The given items end up hidden and every other tracked item ends up visible.
        /// </summary>
        public void ReplaceHidden(IEnumerable<T> objects) { Replace(objects, VisualState.Visible, false); }

        public void Select(IEnumerable<T> objects) { Change(objects, s => s | VisualState.Selected); }

        public void Unselect(IEnumerable<T> objects) { Change(objects, s => s & ~VisualState.Selected); }

        public void ToggleSelected(IEnumerable<T> objects) { Change(objects, s => s ^ VisualState.Selected); }

        public void ReplaceSelected(IEnumerable<T> objects) { Replace(objects, VisualState.Selected, true); }

        public void Highlight(IEnumerable<T> objects) { Change(objects, s => s | VisualState.Highlighted); }

        public void Unhighlight(IEnumerable<T> objects) { Change(objects, s => s & ~VisualState.Highlighted); }

        public void ToggleHighlighted(IEnumerable<T> objects) { Change(objects, s => s ^ VisualState.Highlighted); }

        public void ReplaceHighlighted(IEnumerable<T> objects) { Replace(objects, VisualState.Highlighted, true); }

        public void SetState(VisualState state, IEnumerable<T> objects) { Change(objects, s => state); }

        public IEnumerable<KeyValuePair<T, VisualState>> GetState(IEnumerable<T> objects)
        {
            var result = new List<KeyValuePair<T, VisualState>>();
            foreach (var item in objects)
            {
                VisualState state;
                if (GetState(item, out state))
                {
                    result.Add(new KeyValuePair<T, VisualState>(item, state));
                }
            }

            return result;
        }

        /// <summary>
        /// Each pair of views uses opposite predicates, so a tracked item falls in exactly one view
        /// of each pair.
        /// </summary>
        public IEnumerable<T> Hidden { get { return WhereState(s => !s.HasFlag(VisualState.Visible)); } }

        public IEnumerable<T> Visible { get { return WhereState(s => s.HasFlag(VisualState.Visible)); } }

        public IEnumerable<T> Selected { get { return WhereState(s => s.HasFlag(VisualState.Selected)); } }

        public IEnumerable<T> Unselected { get { return WhereState(s => !s.HasFlag(VisualState.Selected)); } }

        public IEnumerable<T> Highlighted { get { return WhereState(s => s.HasFlag(VisualState.Highlighted)); } }

        public IEnumerable<T> Unhighlighted { get { return WhereState(s => !s.HasFlag(VisualState.Highlighted)); } }

        protected internal void RaiseChanged(IEnumerable<T> added, IEnumerable<T> changed, IEnumerable<T> removed)
        {
            Changed.Raise(this, new VisualObjectsChangedEventArgs<T>(added, changed, removed));
        }

        protected internal void RaiseVisualStateChanged(IEnumerable<T> hidden, IEnumerable<T> visible, IEnumerable<T> selected,
                                                        IEnumerable<T> unselected, IEnumerable<T> highlighted, IEnumerable<T> unhighlighted)
        {
            Changed.Raise(this, new VisualStateChangedEventArgs<T>(hidden, visible, selected, unselected, highlighted, unhighlighted));
        }

        /// <summary>
        /// The given objects get the flag set (or cleared when set is false); every other tracked
        /// object gets the opposite.
        /// </summary>
        private void Replace(IEnumerable<T> objects, VisualState flag, bool set)
        {
            // The set gives a quick membership test and ignores duplicates; a null sequence counts
            // as empty, so every tracked item gets the opposite of the requested flag.
            var given = new HashSet<T>(objects ?? Enumerable.Empty<T>());
            var changes = new List<KeyValuePair<T, VisualState>>();
            // Walks the tracked items, not the given ones, so given items that are not tracked are
            // ignored.
            foreach (var item in this.ToList())
            {
                VisualState state;
                if (GetState(item, out state))
                {
                    // With set true, given items gain the flag and the others lose it; with set
                    // false, as in ReplaceHidden, given items lose Visible and the rest gain it.
                    changes.Add(new KeyValuePair<T, VisualState>(item, given.Contains(item) == set ? state | flag : state & ~flag));
                }
            }

            Apply(changes);
        }

        private void Change(IEnumerable<T> objects, Func<VisualState, VisualState> newState)
        {
            var changes = new List<KeyValuePair<T, VisualState>>();
            // Distinct keeps one pair per item, so an item listed twice for a toggle flips once,
            // and ToDictionary in Apply never meets a key twice; null counts as no items.
            foreach (var item in (objects ?? Enumerable.Empty<T>()).Distinct())
            {
                VisualState state;
                if (GetState(item, out state))
                {
                    changes.Add(new KeyValuePair<T, VisualState>(item, newState(state)));
                }
            }

            Apply(changes);
        }

        private void Apply(IList<KeyValuePair<T, VisualState>> changes)
        {
            // Read before ModifyState runs, so old keeps the flags from before the change, and the
            // event lists are built from them.
            var old = GetState(changes.Select(c => c.Key)).ToDictionary(c => c.Key, c => c.Value);
            // Dropping unchanged pairs keeps a request that changes nothing, such as hiding hidden
            // items, from calling ModifyState or raising Changed.
            var modified = changes.Where(c => old[c.Key] != c.Value).ToList();
            if (modified.Count == 0)
            {
                return;
            }

            // One call per distinct target state: hiding A in Visible and B in Visible|Selected
            // gives one call with the empty flag set for A and one with Selected for B.
            foreach (var group in modified.GroupBy(c => c.Value, c => c.Key))
            {
                ModifyState(group.Key, group.ToList());
            }

            // With on true this lists items that gained the flag, and with on false items that
            // lost it; an item going from Visible|Selected to Selected is in gained(Visible,
            // false) but not in gained(Selected, true).
            Func<VisualState, bool, IEnumerable<T>> gained = (flag, on) => modified
                .Where(c => old[c.Key].HasFlag(flag) != on && c.Value.HasFlag(flag) == on).Select(c => c.Key).ToList();

            // ToList makes each list a fixed snapshot, and an item appears only in the lists whose
            // flag actually changed.
            RaiseVisualStateChanged(gained(VisualState.Visible, false), gained(VisualState.Visible, true),
                                    gained(VisualState.Selected, true), gained(VisualState.Selected, false),
                                    gained(VisualState.Highlighted, true), gained(VisualState.Highlighted, false));
        }
    }
}
