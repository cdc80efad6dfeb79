/*
 * Carries the items whose visual state changed, grouped into six collections: hidden, visible,
 * selected, unselected, highlighted and unhighlighted. Any null argument is replaced with an empty
 * sequence, so handlers can enumerate every property without a null check.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class VisualStateChangedEventArgs<T> : ChangedEventArgs
    {
        public VisualStateChangedEventArgs(IEnumerable<T> hidden = null, IEnumerable<T> visible = null, IEnumerable<T> selected = null, IEnumerable<T> unselected = null, IEnumerable<T> highlighted = null, IEnumerable<T> unhighlighted = null)
        {
            // The given sequence is stored as the same reference and not materialized, so a lazy
            // query is evaluated only when a handler enumerates it, and may be evaluated again on
            // each enumeration.
            this.Hidden = hidden ?? Enumerable.Empty<T>();
            this.Visible = visible ?? Enumerable.Empty<T>();
            this.Selected = selected ?? Enumerable.Empty<T>();
            this.Unselected = unselected ?? Enumerable.Empty<T>();
            this.Highlighted = highlighted ?? Enumerable.Empty<T>();
            this.Unhighlighted = unhighlighted ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// The setters are private, so after construction the collections can only be read.
        /// </summary>
        public IEnumerable<T> Hidden { get; private set; }
        public IEnumerable<T> Visible { get; private set; }
        public IEnumerable<T> Selected { get; private set; }
        public IEnumerable<T> Unselected { get; private set; }
        public IEnumerable<T> Highlighted { get; private set; }
        public IEnumerable<T> Unhighlighted { get; private set; }
    }
}
