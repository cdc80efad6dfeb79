/*
 * Backs the editor of one note. Reload copies text, type and privacy from the note, and only
 * EndEdit writes them back. State is a set of flags saying whether the note is new or modified,
 * has comment text waiting, or was deleted. IsNew is worked out on each read by looking the
 * identifier up in ProjectData.Notes, so it turns false once EndEdit adds the note. Adding a
 * comment to a new note saves the note first, snapshots are added to and removed from the project
 * at once, and removing the note from the project marks the editor Deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Network.Services.Reporting;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Snapshots;
using Tekla.WPF.Commands;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// Edits one note: its text, type and privacy are kept here until the edit ends; a new note
    /// joins the project then, linked to the objects selected in the 3D view. Comments and
    /// snapshots are saved at once.
    /// </summary>
    public sealed class NoteVM : BindingSource
    {
        private readonly Note note;
        private readonly SnapshotManager snapshotManager;
        private readonly ITeklaIdentity identity;
        private readonly IWorkspace workspace;
        private readonly IProjectData projectData;
        private readonly INoteUsageReporting usageReporting;
        private NoteEditState state;
        private string text;
        private string type;
        private bool isPrivate;
        private bool isViewVisible;

        public NoteVM(Note note, SnapshotManager snapshotManager, ITeklaIdentity identity, IWorkspace workspace, IProjectData projectData, INoteUsageReporting usageReporting)
        {
            if (note == null)
                throw new ArgumentNullException("note");

            this.note = note;
            this.snapshotManager = snapshotManager;
            this.identity = identity;
            this.workspace = workspace;
            this.projectData = projectData;
            this.usageReporting = usageReporting;

            Snapshots = new ObservableCollection<SnapshotVM>(projectData.GetSnapshots(note).Select(s => new SnapshotVM(s)));
            NewComment = new CommentVM(AddComment);
            // Any property change of the new comment sets or clears CommentAdded to match whether
            // that comment has text.
            NewComment.PropertyChanged += (s, e) => SetState(NoteEditState.CommentAdded, NewComment.HasText);
            // Saving needs non-blank text and either a new note or a pending change; cancelling is
            // offered only while the Modified flag is set.
            EndEditCommand = new RelayCommand(o => EndEdit(), o => IsValid && (IsNew || State.HasFlag(NoteEditState.Modified)));
            CancelEditCommand = new RelayCommand(o => CancelEdit(), o => State.HasFlag(NoteEditState.Modified));
            // Snapshots need the note to be in the project already; removing one also needs the
            // note to be the user's own.
            AddSnapshotCommand = new RelayCommand(o => AddSnapshot(), o => !IsNew);
            LoadSnapshotCommand = new RelayCommand<SnapshotVM>(s => snapshotManager.Load(s.Snapshot), s => s != null);
            RemoveSnapshotCommand = new RelayCommand<SnapshotVM>(RemoveSnapshot, s => s != null && IsOwn);
            // OnNotesChanged unsubscribes itself once this note is removed from the project.
            projectData.Notes.Changed += OnNotesChanged;

            // Reload fills the editable copies, and the field is then set directly, bypassing the
            // State setter, so no State change is raised during construction.
            Reload();
            state = IsNew ? NoteEditState.New : NoteEditState.NotModified;
        }

        public string Identifier
        {
            get { return note.Identifier; }
        }

        public bool IsNew
        {
            // True while the project holds no note with this identifier, so it changes when
            // EndEdit adds the note or the note is removed.
            get { return projectData.Notes[note.Identifier] == null; }
        }

        /// <summary>
        /// Only the owner edits a note; others may comment it.
        /// </summary>
        public bool IsOwn
        {
            // A new note counts as the user's own, since EndEdit makes the current identity its
            // owner.
            get { return IsNew || note.Owner == identity.Identifier; }
        }

        public NoteEditState State
        {
            get { return state; }
            private set { if (state != value) { state = value; RaisePropertyChanged("State"); } }
        }

        public bool IsValid
        {
            // Null or whitespace-only text is invalid, which disables EndEditCommand.
            get { return !string.IsNullOrWhiteSpace(text); }
        }

        public bool IsViewVisible
        {
            get { return isViewVisible; }
            set
            {
                if (isViewVisible == value)
                    return;
                isViewVisible = value;
                RaisePropertyChanged("IsViewVisible");
                // Showing a saved note marks it and its comments as read for the user; a new note
                // is skipped because it is not in the project yet.
                if (value && !IsNew)
                    MarkRead();
            }
        }

        public string Text
        {
            get { return text; }
            set { if (text != value) { text = value; Edited("Text", "IsValid"); } }
        }

        public string Type
        {
            get { return type; }
            set { if (type != value) { type = value; Edited("Type"); } }
        }

        public bool IsPrivate
        {
            get { return isPrivate; }
            set { if (isPrivate != value) { isPrivate = value; Edited("IsPrivate"); } }
        }

        public IEnumerable<Comment> Comments
        {
            // A new note has no comments yet; otherwise the comments are read from the project on
            // each access.
            get { return IsNew ? Enumerable.Empty<Comment>() : projectData.GetChildComments(note); }
        }

        public ObservableCollection<SnapshotVM> Snapshots { get; private set; }

        public CommentVM NewComment { get; private set; }

        public ICommand EndEditCommand { get; private set; }

        public ICommand CancelEditCommand { get; private set; }

        public ICommand AddSnapshotCommand { get; private set; }

        public ICommand LoadSnapshotCommand { get; private set; }

        public ICommand RemoveSnapshotCommand { get; private set; }

        private void EndEdit()
        {
            // Captured first because Notes.Add below makes IsNew false.
            var isNew = IsNew;
            note.Text = text;
            note.Type = type;
            note.IsPrivate = isPrivate;
            note.Timestamp = DateTime.UtcNow;
            if (isNew)
            {
                note.Owner = identity.Identifier;
                note.Created = DateTime.UtcNow;
                // The parts come from the 3D selection at the moment of saving, and selected
                // objects with no model part are skipped. They are read before the note is added,
                // and the links are written afterwards under the note's identifier.
                var parts = workspace.Objects.Selected.Select(o => projectData.ModelParts.GetPart(o)).Where(p => p != null).Select(p => p.Identifier).ToArray();
                projectData.Notes.Add(note);
                projectData.UpdateLinks(LinkTypeNames.Parts, note.Identifier, parts);
                // Only public notes are reported as created.
                if (!isPrivate && usageReporting != null)
                    usageReporting.PublicNoteCreated();
            }

            // Clears New and Modified together and leaves CommentAdded as it was. Example:
            // New|Modified|CommentAdded becomes CommentAdded.
            SetState(NoteEditState.New | NoteEditState.Modified, false);
            RaisePropertyChanged("IsNew", "Comments");
        }

        private void CancelEdit()
        {
            // Discards the edits by copying the note's stored values back; Modified is cleared,
            // but New stays for an unsaved note.
            Reload();
            SetState(NoteEditState.Modified, false);
        }

        private void AddComment(string commentText)
        {
            // A comment needs a saved parent, so a new note is saved first.
            if (IsNew)
                EndEdit();
            var comment = new Comment { Text = commentText, Owner = identity.Identifier, Created = DateTime.UtcNow };
            projectData.Comments.Add(comment);
            // The note's child comments are replaced by the old list plus the new comment, so the
            // new one goes last. The author's own comment is marked as read at once.
            projectData.SetChildComments(note, projectData.GetChildComments(note).Concat(new[] { comment }).ToArray());
            projectData.UserProperties.SetRead(comment);
            RaisePropertyChanged("Comments");
        }

        private void AddSnapshot()
        {
            var snapshot = snapshotManager.Create();
            projectData.Snapshots.Add(snapshot.Snapshot);
            Snapshots.Add(snapshot);
            // After each change, the note's snapshot list is rewritten from the collection in its
            // current order.
            projectData.SetSnapshots(note, Snapshots.Select(s => s.Snapshot).ToArray());
        }

        private void RemoveSnapshot(SnapshotVM snapshot)
        {
            // The note stops referring to the snapshot before the manager removes it.
            Snapshots.Remove(snapshot);
            projectData.SetSnapshots(note, Snapshots.Select(s => s.Snapshot).ToArray());
            snapshotManager.Remove(snapshot.Snapshot);
        }

        private void MarkRead()
        {
            projectData.UserProperties.SetRead(note);
            foreach (var comment in projectData.GetChildComments(note))
                projectData.UserProperties.SetRead(comment);
        }

        private void Reload()
        {
            text = note.Text;
            type = note.Type;
            isPrivate = note.IsPrivate;
            RaisePropertyChanged("Text", "Type", "IsPrivate", "IsValid");
        }

        private void Edited(params string[] propertyNames)
        {
            RaisePropertyChanged(propertyNames);
            SetState(NoteEditState.Modified, true);
        }

        private void SetState(NoteEditState flag, bool on)
        {
            // Sets or clears only the given flags. Example: with State Modified,
            // SetState(CommentAdded, true) gives Modified|CommentAdded, and SetState(Modified,
            // false) then leaves CommentAdded.
            State = on ? State | flag : State & ~flag;
        }

        private void OnNotesChanged(object sender, LibraryChangedEventArgs<Note> e)
        {
            // Deleted replaces every other flag, and the handler unsubscribes so it does not run
            // again for this note.
            if (e.Removed != null && e.Removed.Contains(note))
            {
                projectData.Notes.Changed -= OnNotesChanged;
                State = NoteEditState.Deleted;
            }
        }
    }
}
