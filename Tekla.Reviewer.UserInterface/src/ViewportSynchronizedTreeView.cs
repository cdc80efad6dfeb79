/*
 * Mirrors mouse hover over tree items into the viewport's highlighted set, with a delay.
 * OnMouseMove records the TreeViewItem under the pointer and starts a 250 ms timer. On the tick,
 * the entities of that item's data context replace this control's earlier highlights in
 * ViewContext.HighlightedItems. Leaving the control removes them. _mouseOverItems holds the
 * entities this control added, so only those are ever removed. Nothing is highlighted until
 * ViewContext is set.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Services;
using Tekla.Reviewer.UserInterface.Contracts;
using Tekla.WPF;

#endregion

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    ///     The model treeview class highlighting hovered items in the viewport
    /// </summary>
    internal class ViewportSynchronizedTreeView : TreeView
    {
        private readonly DispatcherTimer highlightTimer;
        /// <summary>
        /// The entities this control currently holds in the viewport's highlighted set.
        /// </summary>
        private readonly HashSet<ISelectableEntity> _mouseOverItems = new HashSet<ISelectableEntity>();
        /// <summary>
        /// The item whose highlight was last applied by a timer tick.
        /// </summary>
        private TreeViewItem highlightedItem;

        /// <summary>
        /// The item the pending timer tick will highlight, or null to clear.
        /// </summary>
        private TreeViewItem toBeHighlightedItem;

        /// <summary>
        ///     Creates a new instance of model treeview class.
        /// </summary>
        public ViewportSynchronizedTreeView()
        {
            this.highlightTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            this.highlightTimer.Tick += this.OnHighlightTimer;
        }

        /// <summary>
        ///     Gets/sets the view context.
        /// </summary>
        /// <value>
        ///     The view context.
        /// </value>
        public IViewportContext ViewContext { get; set; }

        private void OnHighlightTimer(object sender, EventArgs e)
        {
            // A single tick applies the pending change and waits for the next hover change.
            this.highlightTimer.Stop();

            if (this.toBeHighlightedItem != null)
            {
                var entityContainer = this.toBeHighlightedItem.DataContext as IEntityContainer;
                if (entityContainer != null)
                {
                    // Keeps the old set before refilling it, so the difference gives what to
                    // remove. For example, old {a,b} and new {b,c} leave toBeUnhighlighted {a}: a
                    // is removed, c is added and b stays untouched.
                    var toBeUnhighlighted = new HashSet<ISelectableEntity>(_mouseOverItems);
                    _mouseOverItems.Clear();
                    _mouseOverItems.UnionWith(ConvertToSelectableEntities(entityContainer));

                    toBeUnhighlighted.ExceptWith(_mouseOverItems);

                    this.ViewContext.HighlightedItems.ExceptWith(toBeUnhighlighted);
                    this.ViewContext.HighlightedItems.UnionWith(_mouseOverItems);
                }
                else
                {
                    // The item's data context carries no entities, so all earlier highlights are
                    // dropped.
                    this.ViewContext.HighlightedItems.ExceptWith(_mouseOverItems);
                    this._mouseOverItems.Clear();
                }
            }
            else
            {
                // The pointer is not over any tree item, so the highlights are cleared.
                this.ViewContext.HighlightedItems.ExceptWith(_mouseOverItems);
                this._mouseOverItems.Clear();
            }
            // Recorded so further moves over the same item do not start the timer again.
            this.highlightedItem = this.toBeHighlightedItem;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            // Stops a pending tick so leaving the control cannot re-highlight afterwards.
            this.highlightTimer.Stop();
            // Cleared so re-entering over the same item highlights it again.
            this.highlightedItem = null;
            if (this.ViewContext != null)
            {
                this.ViewContext.HighlightedItems.ExceptWith(this._mouseOverItems);
            }
            this._mouseOverItems.Clear();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // Without a view context the timer is never started, so the tick handler can use
            // ViewContext without a null check.
            if (this.ViewContext != null)
            {
                var item = e.OriginalSource.FindParent<TreeViewItem>();
                // Moves that stay on the already highlighted item cause no work.
                if (item != this.highlightedItem)
                {
                    this.toBeHighlightedItem = item;
                    this.highlightTimer.Start();
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Accepts entity lists in three forms: selectable entities used as they are, reference
        /// objects, and uid strings. The last two are resolved through ViewContext, and entries it
        /// cannot resolve (null) are dropped. Any other form, or a missing view context, gives an
        /// empty sequence.
        /// </summary>
        private IEnumerable<ISelectableEntity> ConvertToSelectableEntities(IEntityContainer entityContainer)
        {
            // The 'as' test is covariant, so a list of any reference type implementing
            // ISelectableEntity also matches here.
            var entities = entityContainer.Entities as IEnumerable<ISelectableEntity>;
            if (entities != null)
            {
                return entities;
            }

            var index = ViewContext;
            if (index != null)
            {
                var references = entityContainer.Entities as IEnumerable<ReferenceObject>;
                if (references != null)
                {
                    // Evaluated lazily; the caller's UnionWith enumerates it at once.
                    return references.Select(index.GetSelectableEntity).Where(entity => entity != null);
                }
                var uids = entityContainer.Entities as IEnumerable<string>;
                if (uids != null)
                {
                    return uids.Select(index.GetSelectableEntity).Where(entity => entity != null);
                }
            }
            return Enumerable.Empty<ISelectableEntity>();
        }
    }
}
