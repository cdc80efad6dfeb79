/*
 * Keeps a collection of redlines and, for each one, a markup drawn in the workspace, held in a
 * single dictionary from redline to markup. Add, Remove and Clear keep the workspace markups in
 * step with that dictionary and raise Changed. Enumeration, Count, Contains and CopyTo read the
 * dictionary keys. A markup is traced back to its redline by scanning the values. The Workspace
 * import must be set before any markup is added or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Redlining
{
    [Export(typeof(IRedlineMarkups))]
    class RedlineMarkups : IRedlineMarkups, ICollection<Redline>
    {  
        #region IWorkspaceMarkups Members

        public void Clear()
        {
            // Markups are taken out of the workspace before the map is emptied, while their
            // references are still held. Changed is raised even if nothing was held.
            foreach(var markup in redlineToMarkup.Values)
            {
                Workspace.Markups.Remove(markup);
            }
            redlineToMarkup.Clear();
            Changed.Raise(this, MarkupsChangedEventArgs.Empty);
        }

        public void Add(Redline redline)
        {
            if(redline == null)
            {
                throw new ArgumentNullException("redline");
            }
            // Changed is raised whether or not the redline was already present.
            redlineToMarkup.TryAdd(redline, r => CreateMarkup(r));
            Changed.Raise(this, MarkupsChangedEventArgs.Empty);
        }

        public bool Remove(Redline redline)
        {
            if (redline == null)
            {
                throw new ArgumentNullException("redline");
            }
            IMarkup markup;
            // Only a redline found in the map is removed from the workspace and raises Changed;
            // otherwise false is returned with no event.
            if (redlineToMarkup.TryRemove(redline, out markup))
            {
                Workspace.Markups.Remove(markup);
                Changed.Raise(this, MarkupsChangedEventArgs.Empty);
                return true;
            }
            return false;
        }

        #endregion

        public bool Contains(Redline redline)
        {
            return redlineToMarkup.ContainsKey(redline);
        }

        public void CopyTo(Redline[] array, int arrayIndex)
        {
            redlineToMarkup.Keys.CopyTo(array, arrayIndex);
        }

        public Redline GetRedline(IMarkup markup)
        {
            // Linear scan of all entries; returns the default for Redline when no entry holds this
            // markup.
            return redlineToMarkup.Where(entry => entry.Value == markup).Select(entry => entry.Key).FirstOrDefault();
        }

        public IEnumerator<Redline> GetEnumerator()
        {
            return redlineToMarkup.Keys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region ICollection<Redline> Members

        private IMarkup CreateMarkup(Redline redline)
        {
            // A redline with null or no marks still gets a markup, just with no segments added.
            // The markup is shown visible in the redline's colour.
            var viewMarkup = new ModelSharingFoundation.Data.MarkupEntityMultiMaterial(null);
            if (redline.Marks != null && redline.Marks.Any())
            {
                viewMarkup.AddSegments3(redline.Marks);
            }
            return Workspace.Markups.Add(redline.Color, viewMarkup, VisualState.Visible);
        }

        public int Count
        {
            get { return redlineToMarkup.Count; }
        }

        bool ICollection<Redline>.IsReadOnly
        {
            get { return false; }
        }

        #endregion

        [Import]
        public IWorkspace Workspace { private get; set; }

        #region IWorkspaceMarkups Members

        public event EventHandler<ChangedEventArgs> Changed;

        #endregion

        /// <summary>
        /// Key lookup uses Redline's own equality, which decides whether Add, Remove and Contains
        /// see a redline as present.
        /// </summary>
        private readonly Dictionary<Redline, IMarkup> redlineToMarkup = new Dictionary<Redline, IMarkup>();
    }
}
