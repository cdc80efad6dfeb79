namespace Tekla.Reviewer.UserInterface.Notes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Notes;

    /// <summary>
    /// Provides properties popup for notes.
    /// </summary>
    [Export(typeof(IPopupProvider))]
    internal class NotePopupProvider : IPopupProvider
    {
        /// <summary>
        /// Gets or sets project data that models are accessed from
        /// </summary>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        /// <summary>
        /// Determines whether this provider can provide popup for type of object specified.
        /// </summary>
        /// <param name="item">An object to be checked</param>
        /// <returns>Indication whether provider can provide popup for the object specified.</returns>
        public bool CanProvidePopup(object item)
        {
            // Accepts sequences of notes or of note items; a single note is not accepted.
            return item is IEnumerable<Note> || item is IEnumerable<NoteItem>;
        }

        /// <summary>
        /// Creates a popup UI element that contains selected model properties.
        /// </summary>
        /// <param name="item">Note or note item</param>
        /// <returns>Created popup</returns>
        public UIElement GetPopup(object item)
        {
            if (!this.CanProvidePopup(item))
            {
                throw new NotSupportedException("Cannot provide popup for this item.");
            }

            var notes = new HashSet<Note>();
            var showItems = false;
            var noteItems = item as IEnumerable<NoteItem>;
            if (noteItems != null)
            {
                foreach (NoteItem noteItem in noteItems)
                {
                    // Note items are mapped to their notes by identifier, and the set removes
                    // duplicates when several items belong to one note.
                    notes.Add(this.ProjectData.Notes[noteItem.Identifier]);
                }
            }

            if (item is IEnumerable<Note>)
            {
                notes.UnionWith(item as IEnumerable<Note>);
                // Items are shown only when the input was notes, not note items.
                showItems = true;
            }

            return new NotePopup { DataContext = new PrimitivePopupVM<Note>(notes, this.ProjectData) { ShowItems = showItems } };
        }
    }
}
