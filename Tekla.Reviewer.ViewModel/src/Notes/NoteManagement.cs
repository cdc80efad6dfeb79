/*
 * Creates notes and removes notes and comments in response to commands. A new note gets the
 * default type and the current user as owner, is announced through OpenNoteView and is opened in
 * the right panel, but it is not added to ProjectData.Notes here. Removing a note first raises
 * Removing, which a listener can cancel. It then deletes the note's comments, its snapshots and
 * the note itself, clearing each object's links before removing it, and finally raises Removed.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// Creates notes (opened in a tab of the right panel until they are saved) and removes notes
    /// and comments with everything linked to them.
    /// </summary>
    [Export(typeof(NoteManagement))]
    public sealed class NoteManagement
    {
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { private get; set; }

        public event EventHandler<EventArgs<Note>> OpenNoteView;

        public event EventHandler<CancelEventArgs<Note>> Removing;

        public event EventHandler<EventArgs<Note>> Removed;

        public static string DefaultNoteType
        {
            get { return Application.Current.FindStringResource("NoteManagement.DefaultNoteType"); }
        }

        [CommandHandler("NewNote")]
        public void NewNote()
        {
            // With no active project the command does nothing.
            if (ProjectData.ActiveProject == null)
                return;

            var note = new Note { Type = DefaultNoteType, Owner = Principal.Identity.Identifier };
            OpenNoteView.Raise(this, new EventArgs<Note>(note));
            RightPanel.OpenItem(note);
        }

        [CommandHandler("RemoveNote", typeof(NoteItem))]
        public void Remove(NoteItem noteItem)
        {
            if (noteItem != null)
                Remove(noteItem.Note);
        }

        [CommandHandler("RemoveNote", typeof(NoteVM))]
        public void Remove(NoteVM noteVM)
        {
            // Looks the view model's note up in the project by identifier; a note that was never
            // added or was already removed is ignored.
            if (noteVM != null && ProjectData.Notes[noteVM.Identifier] != null)
                Remove(ProjectData.Notes[noteVM.Identifier]);
        }

        /// <summary>
        /// Removes the note, its comments and snapshots unless a listener cancels.
        /// </summary>
        public void Remove(Note note)
        {
            var e = new CancelEventArgs<Note>(note);
            Removing.Raise(this, e);
            if (e.Cancel)
                return;

            // ToArray takes a copy before anything is removed, so the removals do not disturb the
            // sequence being walked. The links are cleared before each object is removed.
            foreach (var comment in ProjectData.GetChildComments(note).ToArray())
            {
                ProjectData.RemoveLinks(comment);
                ProjectData.Comments.Remove(comment);
            }
            foreach (var snapshot in ProjectData.GetSnapshots(note).ToArray())
            {
                ProjectData.RemoveLinks(snapshot);
                ProjectData.Snapshots.Remove(snapshot);
            }
            ProjectData.RemoveLinks(note);
            ProjectData.Notes.Remove(note);
            // Raised only after everything is removed; a cancelled removal raises neither this nor
            // any removal.
            Removed.Raise(this, new EventArgs<Note>(note));
        }

        [CommandHandler("RemoveComment", typeof(CommentItem))]
        public void Remove(CommentItem commentItem)
        {
            if (commentItem == null)
                return;

            var note = commentItem.Note;
            // The comment is first dropped from its note's child list, then its links and the
            // comment itself are removed; the note stays.
            ProjectData.SetChildComments(note, ProjectData.GetChildComments(note).Where(c => c != commentItem.Comment).ToArray());
            ProjectData.RemoveLinks(commentItem.Comment);
            ProjectData.Comments.Remove(commentItem.Comment);
        }
    }
}
