/*
 * Implements IWorkspaceMarkups as a singleton collection that is always empty. Add hands back the
 * shared DefaultWorkspaceMarkup.Instance without storing it, so even right after an Add, Count
 * stays 0, Contains is false and enumeration yields nothing. Removal, visibility, selection,
 * highlight and state changes are discarded, and every state query reports nothing found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal sealed class DefaultWorkspaceMarkups : IWorkspaceMarkups
    {
        public static readonly DefaultWorkspaceMarkups Instance = new DefaultWorkspaceMarkups();

        /// <summary>
        /// Private so that Instance stays the only object of this type.
        /// </summary>
        private DefaultWorkspaceMarkups()
        {
        }

        public void Clear()
        {
        }

        public IMarkup Add(MarkupEntityType type, MarkupEntity normal, VisualState? state = VisualState.Visible)
        {
            // Both Add overloads return the same markup object on every call, whatever type, color
            // or state is passed, so returned markups cannot be told apart by reference.
            return DefaultWorkspaceMarkup.Instance;
        }

        public IMarkup Add(Color color, MarkupEntity normal, VisualState state = VisualState.Visible)
        {
            return DefaultWorkspaceMarkup.Instance;
        }

        public void Remove(IMarkup markup)
        {
        }

        public void Remove(IEnumerable<IMarkup> markupsToRemove)
        {
        }

        public bool Contains(IMarkup markup)
        {
            // Returns false even for the markup Add returned, since nothing is stored.
            return false;
        }

        public IEnumerator<IMarkup> GetEnumerator()
        {
            yield break;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic iterator, so both yield the same
            // empty sequence.
            return GetEnumerator();
        }

        /// <summary>
        /// Hide and the other visibility, selection and highlight methods never touch their
        /// argument, so null or any sequence is accepted and never enumerated.
        /// </summary>
        public void Hide(IEnumerable<IMarkup> objects)
        {
        }

        public void Unhide(IEnumerable<IMarkup> objects)
        {
        }

        public void ToggleHidden(IEnumerable<IMarkup> objects)
        {
        }

        public void ReplaceHidden(IEnumerable<IMarkup> objects)
        {
        }

        public void Select(IEnumerable<IMarkup> objects)
        {
        }

        public void Unselect(IEnumerable<IMarkup> objects)
        {
        }

        public void ToggleSelected(IEnumerable<IMarkup> objects)
        {
        }

        public void ReplaceSelected(IEnumerable<IMarkup> objects)
        {
        }

        public void Highlight(IEnumerable<IMarkup> objects)
        {
        }

        public void Unhighlight(IEnumerable<IMarkup> objects)
        {
        }

        public void ToggleHighlighted(IEnumerable<IMarkup> objects)
        {
        }

        public void ReplaceHighlighted(IEnumerable<IMarkup> objects)
        {
        }

        public void SetState(VisualState state, IEnumerable<IMarkup> objects)
        {
        }

        public bool GetState(IMarkup item, out VisualState state)
        {
            // The out value must be assigned, so Hidden is written alongside a false return;
            // callers should test the return before reading state.
            state = VisualState.Hidden;
            return false;
        }

       public IEnumerable<KeyValuePair<IMarkup, VisualState>> GetState(IEnumerable<IMarkup> objects)
        {
            yield break;
        }

        public IEnumerable<IMarkup> WhereState(Func<VisualState, bool> predicate)
        {
            // The predicate is never invoked because there is nothing to test.
            yield break;
        }

        public int Count
        {
            get { return 0; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Hidden
        {
            // Each state view is an iterator that ends at once, so every read produces a fresh
            // empty sequence.
            get { yield break; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Visible
        {
            get { yield break; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Selected
        {
            get { yield break; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Unselected
        {
            get { yield break; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Highlighted
        {
            get { yield break; }
        }

        public System.Collections.Generic.IEnumerable<IMarkup> Unhighlighted
        {
            get { yield break; }
        }
    }
}
