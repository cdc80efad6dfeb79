/*
 * Keeps the note list's selection and highlight in step with the 3D workspace, in both directions.
 * Workspace.Changed maps the viewport's selected and highlighted markups to note list items.
 * Changes to the list selection start a 100 ms DispatcherTimer, and each tick completes notes with
 * their comments and pushes the referenced objects to the workspace selection. The IsSelectionBusy
 * and IsHighlightBusy flags on NoteList stop each direction from echoing back into the other.
 * oldSelection records the list selection after the last sync, so the tick can tell added items
 * from removed ones.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.WPF;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction {
    [SystemComponent]
    public sealed class SynchronizeNoteListWithViewport : IPartImportsSatisfiedNotification {
        /// <summary>
        /// Delays list-to-viewport syncing so that a burst of collection changes is handled in a
        /// single tick.
        /// </summary>
        private readonly DispatcherTimer _selectionTimer;

        public SynchronizeNoteListWithViewport() {
            _selectionTimer = new DispatcherTimer { Interval = System.TimeSpan.FromMilliseconds( 100 ) };
            _selectionTimer.Tick += OnSelectionTimerTick;
        }

        [Import( typeof( IWorkspace ) )]
        public IWorkspace Workspace { get; set; }

        [Import( typeof( INoteIndicators ) )]
        public INoteIndicators NoteIndicators { get; set; }

        [Import( typeof( NoteList ) )]
        public NoteList NoteList { get; set; }

        /// <summary>
        /// Attaches the handlers right after composition, whatever the current value of
        /// IsViewVisible.
        /// </summary>
        public void OnImportsSatisfied() {
            AttachEvents();
            NoteList.PropertyChanged += OnNoteListPropertyChanged;
        }

        private void OnNoteListPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e ) {
            if( e.PropertyName == "IsViewVisible" ) {
                if( NoteList.IsViewVisible ) {
                    // Detaching first keeps the handlers from being added twice, for example after
                    // the attach in OnImportsSatisfied. The call that follows catches up with
                    // viewport selection changes made while the view was hidden.
                    DetachEvents();
                    AttachEvents();
                    OnViewportSelectedItemsChanged();
                } else {
                    DetachEvents();
                }
            }
        }

        private void AttachEvents() {
            NoteList.NotesListSelectedItems.AddCollectionChangedHandler( OnSelectedItemsChanged );
            Workspace.Changed += OnViewportSelectedItemsChanged;
            Workspace.Changed += OnViewportHighlightedItemsChanged;
        }

        private void DetachEvents() {
            NoteList.NotesListSelectedItems.RemoveCollectionChangedHandler( OnSelectedItemsChanged );
            Workspace.Changed -= OnViewportSelectedItemsChanged;
            Workspace.Changed -= OnViewportHighlightedItemsChanged;
        }

        /// <summary>
        /// Ignored while a sync is running, so selection edits made by this class itself do not
        /// start the timer.
        /// </summary>
        private void OnSelectedItemsChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e ) {
            if( !NoteList.IsSelectionBusy ) {
                _selectionTimer.Start();
            }
        }

        /// <summary>
        /// Stopping the timer makes it fire once per burst. The handler is removed so the set edits
        /// below do not restart it.
        /// </summary>
        private void OnSelectionTimerTick( object sender, System.EventArgs e ) {
            _selectionTimer.Stop();
            if( !NoteList.IsSelectionBusy ) {
                NoteList.IsSelectionBusy = true;
                NoteList.NotesListSelectedItems.RemoveCollectionChangedHandler( OnSelectedItemsChanged );
                // For each comment that left the selection under an expanded note, the note and
                // all its comments are deselected too. For example, with N, C1 and C2 all
                // selected, deselecting C1 also drops C2 and N.
                var selectedComments = oldSelection.Except( NoteList.NotesListSelectedItems ).OfType<CommentItem>().ToList();
                foreach( var selectedComment in selectedComments ) {
                    if( selectedComment.NoteItem.IsExpanded ) {
                        NoteList.NotesListSelectedItems.ExceptWith( selectedComment.NoteItem.AssociatedCommentItems );
                        NoteList.NotesListSelectedItems.ExceptWith( new[] { selectedComment.NoteItem } );
                    }
                }

                // This is computed after the previous step, so notes dropped there count as
                // removed here as well, and every removed note takes its comments with it.
                var selectedNoteItems = oldSelection.Except( NoteList.NotesListSelectedItems ).OfType<NoteItem>().ToList();
                foreach( var selectedNoteItem in selectedNoteItems ) {
                    NoteList.NotesListSelectedItems.ExceptWith( selectedNoteItem.AssociatedCommentItems );
                }

                // A newly selected comment pulls in its note and all of that note's comments.
                var newCommentItems = NoteList.NotesListSelectedItems.Except( oldSelection ).OfType<CommentItem>().ToList();
                foreach( var newCommentItem in newCommentItems ) {
                    NoteList.NotesListSelectedItems.UnionWith( newCommentItem.NoteItem.AssociatedCommentItems );
                    NoteList.NotesListSelectedItems.UnionWith( new[] { newCommentItem.NoteItem } );
                }

                // A newly selected note adds its comments only when it is expanded.
                var newNoteItems = NoteList.NotesListSelectedItems.Except( oldSelection ).OfType<NoteItem>().ToList();
                foreach( var newNoteItem in newNoteItems ) {
                    if( newNoteItem.IsExpanded ) {
                        NoteList.NotesListSelectedItems.UnionWith( newNoteItem.AssociatedCommentItems );
                    }
                }

                // Intersect followed by union makes oldSelection equal to the current list
                // selection while keeping the same set instance.
                oldSelection.IntersectWith( NoteList.NotesListSelectedItems );
                oldSelection.UnionWith( NoteList.NotesListSelectedItems );

                // List items that are sequences of ReferenceObject are flattened and
                // de-duplicated. The workspace selection is replaced only when the result is
                // non-empty, so clearing the list leaves the viewport selection unchanged.
                var selectedSelectableItems = NoteList.NotesListSelectedItems.OfType<IEnumerable<ReferenceObject>>().SelectMany( p => p ).Distinct().ToList();
                if( selectedSelectableItems.Any() ) {
                    Workspace.Objects.ReplaceSelected( selectedSelectableItems );
                }
                NoteList.NotesListSelectedItems.AddCollectionChangedHandler( OnSelectedItemsChanged );
                NoteList.IsSelectionBusy = false;
            }
        }

		/// <summary>
		/// The default parameters let the visibility handler call this with no arguments. Selected
		/// markups are mapped to note list items by Identifier, and items missing from the list
		/// (null) are dropped. oldSelection is then updated so the next timer tick does not treat
		/// this selection as user additions.
		/// </summary>
		private void OnViewportSelectedItemsChanged( object sender = null, System.EventArgs e = null ) {
            if( !NoteList.IsSelectionBusy ) {
                NoteList.IsSelectionBusy = true;
                var noteItems = NoteIndicators.GetPrimitives( Workspace.Markups.Selected ).Select( note => NoteList[note.Identifier] ).Where( item => item != null );
                NoteList.SelectNoteItems( noteItems );
                oldSelection.IntersectWith( NoteList.NotesListSelectedItems );
                oldSelection.UnionWith( NoteList.NotesListSelectedItems );
                NoteList.IsSelectionBusy = false;
            }
        }

        /// <summary>
        /// Mirrors the selection path for highlighting, with its own busy flag and without the
        /// timer or oldSelection.
        /// </summary>
        private void OnViewportHighlightedItemsChanged( object sender, System.EventArgs e ) {
            if( !NoteList.IsHighlightBusy ) {
                NoteList.IsHighlightBusy = true;
                var noteItems = NoteIndicators.GetPrimitives( Workspace.Markups.Highlighted ).Select( note => NoteList[note.Identifier] ).Where( item => item != null ).Distinct();
                NoteList.HighlightNoteItems( noteItems );
                NoteList.IsHighlightBusy = false;
            }
        }

        /// <summary>
        /// The list selection as of the last completed sync, written by both the timer tick and the
        /// viewport selection handler.
        /// </summary>
        private readonly HashSet<object> oldSelection = new HashSet<object>();

    }
}
