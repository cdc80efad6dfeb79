/*
 * Asks the user before notes are removed or note tabs are closed with unsaved edits. It subscribes
 * to the note manager's Removing and Removed events and to the right panel's TabClosing event. Any
 * cancellation already set by another handler is left alone. Removing prompts OK/Cancel and
 * cancels on anything but OK; Removed closes the note's tab. TabClosing hands note view models to
 * ConfirmClosing, whose true result keeps the tab open. Depending on the user's choice, edits and
 * a pending new comment are either saved or discarded through the view model's own commands.
 */
namespace Tekla.Reviewer.UserInterface.Notes
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Resources;
    using Tekla.Reviewer.ViewModel;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;
    using Tekla.Reviewer.ViewModel.Shell;
    using Tekla.WPF.Composition;
    using Tekla.WPF.Controls;
    using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

    /// <summary>
    /// Shows a confirming message, when an unsaved note is closing or when an existaning note is about to be removed.
    /// </summary>
    [SystemComponent]
    internal sealed class ConfirmNoteRemoval : IPartImportsSatisfiedNotification
    {
        [Import(typeof(IProjectData))]
        internal IProjectData ProjectData { private get; set; }

        [Import(typeof(NoteManagement))]
        internal NoteManagement NoteManagement { private get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        public void OnImportsSatisfied()
        {
            NoteManagement.Removing += (s, e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }

                    var note = e.Value as Note;
                    // Only a note that the project data returns for its identifier triggers the
                    // question; any other note is removed without asking.
                    if (note != null && ProjectData.Notes[note.Identifier] != null)
                    {
                        if (ShowConfirmRemoveDialog(note) != WpfMessageBoxResult.OK)
                        {
                            e.Cancel = true;
                        }
                    }
                };

            // A removed note's tab is closed, so its view can no longer save the note back.
            NoteManagement.Removed += (s, e) => RightPanel.CloseItem(e.Value);

            RightPanel.TabClosing += (s, e) =>
                {
                    if (e.Cancel)
                    {
                        return;
                    }

                    var noteVM = e.DataContext as NoteVM;
                    if (noteVM == null)
                    {
                        return;
                    }

                    e.Cancel = ConfirmClosing(noteVM);
                };
        }

        /// <summary>
        /// The message is a resource format filled with the note's Type, and the caption prefixes
        /// the product name to a resource header.
        /// </summary>
        private static WpfMessageBoxResult ShowConfirmRemoveDialog(Note note)
        {
            return MessageBox.ShowQuestion(
                string.Format(ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.RemoveNoteMessage"), note.Type),
                "Tekla BIMsight - " + ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.RemoveNoteHeader"),
                MessageBoxButton.OKCancel);
        }

        /// <summary>
        /// Allow or deny closing depending on the edit state of noteVM
        /// </summary>
        /// <param name="noteVM">Note ViewModel to close</param>
        /// <returns>True, if note ViewModel should not be closed</returns>
        public bool ConfirmClosing(NoteVM noteVM)
        {
            // The return value is the TabClosing cancel flag: true keeps the tab open, false lets
            // it close.
            NoteEditState state = noteVM.State;
            // A note that is not modified closes at once with no prompt.
            if (state != NoteEditState.NotModified)
            {
                if (noteVM.IsValid)
                {
                    string message = string.Empty;
                    // Flags are tested in a fixed order, so a combined state takes the first
                    // match; for example New|CommentAdded shows the new-note message.
                    if (state.HasFlag(NoteEditState.New))
                    {
                        message = ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.SaveChangesNew");
                    }
                    else if (state.HasFlag(NoteEditState.Modified))
                    {
                        message = ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.SaveChangesModified");
                    }
                    else if (state.HasFlag(NoteEditState.CommentAdded))
                    {
                        message = ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.SaveChangesCommentAdded");
                    }
                    else if (state == NoteEditState.Deleted)
                    {
                        CancelChanges(noteVM);
                        return false;
                    }
                    else
                    {
                        message = ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.SaveChangesGeneral");
                    }

                    var result = MessageBox.ShowQuestion(
                        message,
                        "Tekla BIMsight",
                        MessageBoxButton.YesNoCancel);

                    // Yes saves, No discards, and both fall through so the tab closes; any result
                    // other than Cancel also lets it close.
                    if (result == WpfMessageBoxResult.Yes)
                    {
                        SaveChanges(noteVM);
                    }
                    else if (result == WpfMessageBoxResult.No)
                    {
                        CancelChanges(noteVM);
                    }
                    else if (result == WpfMessageBoxResult.Cancel)
                    {
                        return true;
                    }
                }
                else
                {
                    // An invalid note cannot be saved, so the user may only discard the edits (OK)
                    // or keep the tab open (Cancel).
                    var result = MessageBox.ShowQuestion(
                        ApplicationExtensions.FindStringResource(Application.Current, "ConfirmNoteRemoval.SaveNoteDescriptionError"),
                        "Tekla BIMsight",
                        MessageBoxButton.OKCancel);

                    if (result == WpfMessageBoxResult.OK)
                    {
                        CancelChanges(noteVM);
                    }
                    else if (result == WpfMessageBoxResult.Cancel)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The note edit is ended before the new comment is saved, and each command runs only if it
        /// reports it can execute.
        /// </summary>
        private static void SaveChanges(NoteVM noteVM)
        {
            // Save the changes.
            if (noteVM.EndEditCommand.CanExecute(null))
            {
                noteVM.EndEditCommand.Execute(null);
            }

            // Save new comment.
            if (noteVM.NewComment.SaveCommand.CanExecute(null))
            {
                noteVM.NewComment.SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Both the note edit and any new comment draft are rolled back, each only when its cancel
        /// command can execute.
        /// </summary>
        private static void CancelChanges(NoteVM noteVM)
        {
            // Cancel edit.
            if (noteVM.CancelEditCommand.CanExecute(null))
            {
                noteVM.CancelEditCommand.Execute(null);
            }

            // Cancel new comment.
            if (noteVM.NewComment.CancelCommand.CanExecute(null))
            {
                noteVM.NewComment.CancelCommand.Execute(null);
            }
        }
    }
}
