/*
 * Wraps a comment and its note item for the note list, forwarding every property change of the
 * comment and keeping the selection, highlight and visibility states of the list row in its own
 * fields.
 */
using System;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// One comment of a note in the note list.
    /// </summary>
    public sealed class CommentItem : BindingSource, IViewItemStates, INoteListItem
    {
        private readonly IProjectData projectData;
        private bool isSelected;
        private bool isHighlighted;
        private bool isVisible = true;

        public CommentItem(Comment comment, NoteItem noteItem, IProjectData projectData)
        {
            // Both the comment and its note item are required; the project data is stored as
            // given.
            if (comment == null)
                throw new ArgumentNullException("comment");
            if (noteItem == null)
                throw new ArgumentNullException("noteItem");

            Comment = comment;
            NoteItem = noteItem;
            this.projectData = projectData;
            // Each change on the comment is raised again here under the same name, so bindings to
            // Text and similar members refresh.
            Comment.PropertyChanged += (s, e) => RaisePropertyChanged(e.PropertyName);
        }

        public Comment Comment { get; private set; }

        public NoteItem NoteItem { get; private set; }

        public Note Note
        {
            get { return NoteItem.Note; }
        }

        public string Identifier
        {
            get { return Comment.Identifier; }
        }

        public string Text
        {
            get { return Comment.Text; }
        }

        public string Author
        {
            // Shows the owner's display name when the project knows the owner, else the raw Owner
            // value of the comment.
            get { var owner = projectData.GetOwner(Comment); return owner != null ? owner.DisplayName : Comment.Owner; }
        }

        public string Created
        {
            // Converted to local time and formatted with "g", the current culture's short date and
            // time.
            get { return Comment.Created.ToLocalTime().ToString("g"); }
        }

        public bool IsRead
        {
            // Read from the user properties on each get; nothing here raises a change for it.
            get { return projectData.UserProperties.IsRead(Comment); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            // Each of these setters raises a change only when the value really changes.
            set { if (isSelected != value) { isSelected = value; RaisePropertyChanged("IsSelected"); } }
        }

        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set { if (isHighlighted != value) { isHighlighted = value; RaisePropertyChanged("IsHighlighted"); } }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { if (isVisible != value) { isVisible = value; RaisePropertyChanged("IsVisible"); } }
        }
    }
}
