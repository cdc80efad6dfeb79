/*
 * Handles the ToggleMarkups command for a whole note group or a single note, hiding or showing
 * note markups through the imported INoteIndicators; a null argument does nothing.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Notes
{
    [SystemComponent]
    public class NoteCommands
    {
        [Import(typeof (INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }

        [CommandHandler("NoteCommands.ToggleMarkups", typeof(NoteGroup))]
        public void ToggleMarkups(NoteGroup noteGroup)
        {
            if (noteGroup == null)
                return;
            // The set drops duplicate notes. The group is shown only when every note is hidden,
            // and if any is visible all are hidden. An empty group counts as all hidden and gets
            // Unhide with an empty set.
            var hideNoteMarkups = new HashSet<Note>(noteGroup.Notes.Select(n => n.Note));

            if (hideNoteMarkups.All(NoteIndicators.IsHidden))
            {
                NoteIndicators.Unhide(hideNoteMarkups);
            }
            else
            {
                NoteIndicators.Hide(hideNoteMarkups);
            }
        }

        [CommandHandler("NoteCommands.ToggleMarkups", typeof(NoteItem))]
        public void ToggleMarkups(NoteItem noteItem)
        {
            if (noteItem == null)
                return;
            if (NoteIndicators.IsHidden(noteItem.Note))
            {
                NoteIndicators.Unhide(new[] { noteItem.Note });
            }
            else
            {
                NoteIndicators.Hide(new[] { noteItem.Note });
            }
        }
    }
}
