/*
 * Turns mouse and key input on an entity's list of associated notes, documents and issues into
 * selection, highlight and popup calls on the view model taken from DataContext. OnApplyTemplate
 * attaches the input handlers, but only when both the template's list view and that view model are
 * found. Every handler switches TrackChanges off for its view-model calls and back on in a finally
 * block. Left clicks and Up/Down keys go through SelectAssociatedItems, which expands group rows
 * into their members and uses lastClickIndex as the anchor for Shift ranges. Right clicks open a
 * properties popup for the clicked row together with items of the same kind that are already
 * selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel.Composition;

using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.Entities.Entity;
using Tekla.Reviewer.UserInterface.Documents;
using Tekla.Reviewer.UserInterface.Notes;
using Tekla.Reviewer.UserInterface.Issues;
using Tekla.Reviewer.UserInterface.Entities.Entity;

using Tekla.WPF;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.UserInterface.Entities.Entity
{
    [Export(typeof(EntitysAssociationsListView))]
    class EntitysAssociationsListView : Control
    {
        /// <summary>
        /// Anchor row for Shift and Ctrl+Shift ranges, with -1 meaning no anchor. It is set only by
        /// unmodified and Ctrl input, so repeated Shift clicks all measure from the same row.
        /// </summary>
        private int lastClickIndex = -1;

        static EntitysAssociationsListView()
        {
            // Lets the default style, and with it the template that must supply PART_ListView, be
            // looked up by this control's own type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EntitysAssociationsListView), new FrameworkPropertyMetadata(typeof(EntitysAssociationsListView)));
        }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        /// <summary>
        /// These three list views are used only by ActivateEntityAssociationListViewItem, which
        /// hands activation on to them.
        /// </summary>
        [Import(typeof(NoteListView))]
        public NoteListView NoteListView { private get; set; }

        [Import(typeof(DocumentListView))]
        public DocumentListView DocumentListView { private get; set; }

        [Import(typeof(IssueListView))]
        public IssueListView IssueListView { private get; set; }

        private EntityAssociationsListViewModel _entityAssociationsListViewModel;

        public override void OnApplyTemplate()
        {            
            base.OnApplyTemplate();

            // If the template has no ListView named PART_ListView, or DataContext is not the
            // expected view model, no handler is attached and the control ignores all input.
            ListView listView = Template.FindName("PART_ListView", this) as ListView;

            // The field is assigned only here, so the handlers keep using whichever view model was
            // the DataContext when the template was applied.
            _entityAssociationsListViewModel = DataContext as EntityAssociationsListViewModel;

            if (listView != null && _entityAssociationsListViewModel!= null)
            {
                // All three popup methods run for every right click; each one returns without
                // showing anything when the row's data is not of its kind.
                listView.MouseRightButtonUp += (s, e) =>
                {
                    ListViewItem item = e.OriginalSource.FindParent<ListViewItem>();

                    ShowNotePopup(item);
                    ShowDocumentPopup(item);
                    ShowIssuePopup(item);

                };
                listView.MouseLeftButtonUp += (s, e) =>
                {
                    SelectAssociatedItems(e, listView);
                };
                // Only Up and Down lead to selection; the element that raised KeyUp is treated as
                // the clicked row.
                listView.KeyUp += (s, e) =>
                {
                    if (e.Key == Key.Up || e.Key == Key.Down)
                    {
                        SelectAssociatedItems(e, listView);
                    }
                };
                listView.MouseMove += (s, e) =>
                {
                    _entityAssociationsListViewModel.TrackChanges = false;
                    try
                    {
                        // Takes the nearest ListViewItem above the element under the pointer and
                        // uses its data context if that is an IViewItemStates. Empty space, or a
                        // row with any other data, clears every highlight instead.
                        var currentItem = e.OriginalSource.FindParentDataContext<ListViewItem, IViewItemStates>();

                        if (currentItem != null)
                        {
                            // Replacing with a one-item list means only the hovered row stays
                            // highlighted.
                            _entityAssociationsListViewModel.ReplaceHighlighted(new List<IViewItemStates>() { currentItem });
                        }
                        else
                        {
                            _entityAssociationsListViewModel.UnhighlightAll();
                        }
                    }
                    finally
                    {
                        // The finally block restores tracking even if the highlight update throws.
                        _entityAssociationsListViewModel.TrackChanges = true;
                    }
                };
                listView.MouseLeave += (s, e) =>
                {
                    _entityAssociationsListViewModel.TrackChanges = false;

                    try
                    {
                        _entityAssociationsListViewModel.UnhighlightAll();
                    }
                    finally
                    {
                        _entityAssociationsListViewModel.TrackChanges = true;
                    }
                };

            }
        }

        /// <summary>
        /// Collects the affected items first and then applies them according to the modifier keys.
        /// Both switches read Keyboard.Modifiers, so any combination that includes Alt or the
        /// Windows key matches no case and leaves the selection unchanged.
        /// </summary>
        void SelectAssociatedItems(InputEventArgs inputEventArgs, ListView listView)
        {
            var listViewItem = inputEventArgs.OriginalSource.FindParent<ListViewItem>();

            // A row holds either a single item or a group, so both casts are tried and at most one
            // of them is used below.
            var currentItem = listViewItem.GetDataContext() as IViewItemStates;
            var groupItem = listViewItem.GetDataContext() as IItemsGroup;

            var items = new List<IViewItemStates>();

            // This is the row's position among listView.Items, or -1 when the event did not come
            // from a row.
            var indexOfSelectedItem = listViewItem != null ? listView.ItemContainerGenerator.IndexFromContainer(listViewItem) : -1;

            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.None:
                case ModifierKeys.Control:
                    // For a plain or Ctrl click, a group row contributes all of its members and an
                    // item row contributes only itself.
                    if (groupItem != null)
                    {
                        items.AddRange(GetGroupItems(groupItem));
                    }
                    if (currentItem != null)
                    {
                        items.Add(currentItem);
                    }
                    break;

                case ModifierKeys.Shift:
                case ModifierKeys.Control | ModifierKeys.Shift:
                    // A range needs a valid clicked row and an anchor that is still inside the
                    // list, which may have shrunk since the anchor was set. For example, anchor 5
                    // and a click on row 2 cover rows 2 to 5 inclusive, and each group in that
                    // span is expanded into its members.
                    if (-1 < indexOfSelectedItem && -1 < lastClickIndex && lastClickIndex < listView.Items.Count)
                    {
                        var indexOfFirstItem = Math.Min(indexOfSelectedItem, lastClickIndex);
                        var indexOfLastItem = Math.Max(indexOfSelectedItem, lastClickIndex);

                        for (int i = indexOfFirstItem; i <= indexOfLastItem; i++)
                        {
                            var itemState = listView.Items[i] as IViewItemStates;
                            var reportGroup = listView.Items[i] as IItemsGroup;
                            if (itemState != null)
                            {
                                items.Add(itemState);
                            }
                            if (reportGroup != null)
                            {
                                items.AddRange(GetGroupItems(reportGroup));
                            }
                        }
                    }
                    break;
            }

            // Tracking stays off while the whole selection change is applied.
            _entityAssociationsListViewModel.TrackChanges = false;

            try
            {
                switch (Keyboard.Modifiers)
                {
                    // A plain click replaces the selection and moves the anchor. Shift replaces
                    // the selection with the range and keeps the anchor. Ctrl toggles the item and
                    // moves the anchor. Ctrl+Shift passes the range to Select and keeps the
                    // anchor.
                    case ModifierKeys.None:
                        _entityAssociationsListViewModel.ReplaceSelected(items);

                        lastClickIndex = indexOfSelectedItem;
                        break;
                    case ModifierKeys.Shift:
                        _entityAssociationsListViewModel.ReplaceSelected(items);
                        break;
                    case ModifierKeys.Control:
                        _entityAssociationsListViewModel.ToggleSelected(items);

                        lastClickIndex = indexOfSelectedItem;
                        break;
                    case ModifierKeys.Control | ModifierKeys.Shift:
                        _entityAssociationsListViewModel.Select(items);
                        break;
                }
            }
            finally
            {
                _entityAssociationsListViewModel.TrackChanges = true;
            }
        }


        /// <summary>
        /// Returns a group's member collection according to its concrete type. Any other group type
        /// gives an empty list, so the caller adds nothing for it.
        /// </summary>
        private static IEnumerable<IViewItemStates> GetGroupItems(IItemsGroup itemsGroup)
        {
            var reportGroup = itemsGroup as NoteGroup;
            if (reportGroup != null)
            {
                return reportGroup.Notes;
            }

            var documentGroup = itemsGroup as DocumentGroup;
            if (documentGroup != null)
            {
                return documentGroup.Documents;
            }
            var issueGroup = itemsGroup as IssueGroup;
            if (issueGroup != null)
            {
                return issueGroup.Issues;
            }

            return new List<IViewItemStates>();
        }

        /// <summary>
        /// The popup shows every document that is already selected plus the clicked document or all
        /// documents of the clicked group. The HashSet keeps a document that is both selected and
        /// clicked from appearing twice.
        /// </summary>
        void ShowDocumentPopup(ListViewItem item)
        {
            var document = item.GetDataContext() as Document;
            var group = item.GetDataContext() as DocumentGroup;

            if (document != null || group != null)
            {
                var hsDocument = new HashSet<Document>(_entityAssociationsListViewModel.GetItems().OfType<Document>().Where(n => n.IsSelected));

                if (document != null)
                    hsDocument.Add(document);
                else if (group != null)
                    hsDocument.UnionWith(group.Documents);

                // An empty group clicked while no document is selected leaves the set empty, and
                // then no popup is shown.
                if (hsDocument.Count > 0)
                {
                    PropertiesPopup.ShowPopup(item, hsDocument);
                }
            }
        }

        /// <summary>
        /// Unlike the document version, the set of selected notes is built before the row's type is
        /// checked.
        /// </summary>
        void ShowNotePopup(ListViewItem item)
        {
            var hsSet = new HashSet<NoteItem>(_entityAssociationsListViewModel.GetItems().OfType<NoteItem>().Where(n => n.IsSelected));

            var note = item.GetDataContext() as NoteItem;
            var group = item.GetDataContext() as NoteGroup;

            // A comment row stands for its note: the note is looked up among the view model's
            // items by matching identifier. If no item matches, note stays null and a comment row
            // shows no popup.
            if (item.GetDataContext() is CommentItem)
            {
                var comment = item.GetDataContext() as CommentItem;
                note = _entityAssociationsListViewModel.GetItems().OfType<NoteItem>().FirstOrDefault(n => comment.Note.Identifier == n.Identifier);
            }

            if (note != null || group != null)
            {
                if (note != null)
                    hsSet.Add(note);
                else if (group != null)
                    hsSet.UnionWith(group.Notes);

                if (hsSet.Count > 0)
                {
                    PropertiesPopup.ShowPopup(item, hsSet);
                }
            }
        }

        void ShowIssuePopup(ListViewItem item)
        {
            // This uses the same selected-plus-clicked merge as the document and note popups, but
            // for IssueWrapper rows and issue groups.
            var hsIssue = new HashSet<IssueWrapper>(_entityAssociationsListViewModel.GetItems().OfType<IssueWrapper>().Where(n => n.IsSelected));

            var issue = item.GetDataContext() as IssueWrapper;
            var group = item.GetDataContext() as IssueGroup;

            if (issue != null || group != null)
            {
                if (issue != null)
                    hsIssue.Add(issue);
                else if (group != null)
                    hsIssue.UnionWith(group.Issues);

                if (hsIssue.Count > 0)
                {
                    PropertiesPopup.ShowPopup(item, hsIssue);
                }
            }
        }

        /// <summary>
        /// The parameter must be a ListViewItem with non-null content; anything else is ignored.
        /// The note view gets the content first, then the document view. The issue view comes last
        /// and its result is not checked.
        /// </summary>
        [CommandHandler("ActivateEntityAssociationListViewItem", typeof(object))]
        public void ActivateEntityAssociationListViewItem(object item)
        {
            var viewItem = item as ListViewItem;

            if (viewItem == null)
            {
                return;
            }

            object obj = viewItem.Content;

            if (obj == null)
            {
                return;
            }

            //First of all, handle noteItem
            if (NoteListView.ActivateNoteItem(obj))
            {
                return;
            }
            //Then handle documentItem
            if (DocumentListView.ActivateDocumentItem(obj))
            {
                return;
            }
            //Finally handle issueItem
            IssueListView.ActivateIssueItem(obj);


        }
    }
}
