/*
 * Keeps one NoteItem per visible note of the active project and flattens them into the rows a list
 * view binds to: group headers, the notes of expanded groups newest first, and the comments of
 * expanded notes. Refresh drives everything; it runs once all imports are set and again whenever
 * notes, comments, links or the grouping change. It reconciles the item dictionary with the
 * project before rebuilding the groups. Items enumerates the current groups lazily through
 * GetItems, so refreshing Items after regrouping is what makes the view see the new rows. The
 * Select and Highlight methods push selection and highlighting onto the items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Tekla.BIM.Toolkit;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.WPF;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Notes
{
    /// <summary>
    /// The notes of the project the user may see (public ones and his own private ones), grouped
    /// by type, read status, privacy or age; one item per note, kept while the note lives.
    /// </summary>
    [Export(typeof(NoteList))]
    public sealed class NoteList : BindingSource, IItemsListViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Maps each grouping name to the function that gives a note's group key. Its keys are also
        /// the offered grouping options and the only values GroupBy accepts. The read and privacy
        /// flags are turned into "1" or "0" before their display names are looked up.
        /// </summary>
        private static readonly Dictionary<string, Func<NoteItem, string>> GroupKeySelectors = new Dictionary<string, Func<NoteItem, string>>
        {
            { "Type", n => n.Type },
            { "ReadStatus", n => NoteItem.GetReadStatusName(n.IsRead ? "1" : "0") },
            { "PrivacyStatus", n => NoteItem.GetPrivacyStatusName(n.IsPrivate ? "1" : "0") },
            { "Created", n => NoteItem.GetAgeGroupName(n.CreatedAgeGroup) },
        };

        /// <summary>
        /// Keyed by the Note itself, so an item, with its expanded and selected state, survives
        /// refreshes for as long as the project's notes still contain that note.
        /// </summary>
        private readonly Dictionary<Note, NoteItem> _items = new Dictionary<Note, NoteItem>();
        private readonly List<NoteGroup> _groups = new List<NoteGroup>();
        /// <summary>
        /// The default grouping; it must be one of the GroupKeySelectors keys because Refresh
        /// indexes that dictionary with it.
        /// </summary>
        private string _groupBy = "Type";
        private bool _isViewVisible;

        public NoteList()
        {
            NotesListSelectedItems = new ObservableSet<INoteListItem>();
            // GetItems is an iterator, so the source reads _groups again each time the view
            // enumerates it rather than being fixed at construction.
            Items = new CollectionBindingSource<object> { ItemsSource = GetItems() };
            GroupingOptions = new CollectionBindingSource<string> { ItemsSource = GroupKeySelectors.Keys };
        }

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { get; set; }

        public void OnImportsSatisfied()
        {
            // Every change to notes, comments or links rebuilds the whole list; these handlers are
            // not removed here.
            ProjectData.Notes.Changed += (s, e) => Refresh();
            ProjectData.Comments.Changed += (s, e) => Refresh();
            ProjectData.Links.Changed += (s, e) => Refresh();
            // Opening another project resets the libraries, the links last, and raises no Changed.
            ProjectData.Links.OnReset(Refresh);
            // Fills the list once, after ProjectData and Principal are both set; Refresh reads
            // both, so it cannot run from the constructor.
            Refresh();
        }

        public CollectionBindingSource<object> Items { get; private set; }

        public CollectionBindingSource<string> GroupingOptions { get; private set; }

        public IEnumerable<NoteItem> Notes
        {
            get { return _items.Values; }
        }

        public IEnumerable<NoteGroup> NoteGroups
        {
            get { return _groups; }
        }

        /// <summary>
        /// A linear search over the items; returns null when no item has that identifier.
        /// </summary>
        public NoteItem this[string identifier]
        {
            get { return _items.Values.FirstOrDefault(i => i.Identifier == identifier); }
        }

        /// <summary>
        /// The selected notes and comments.
        /// </summary>
        public ObservableSet<INoteListItem> NotesListSelectedItems { get; private set; }

        public bool IsSelectionBusy { get; set; }

        public bool IsHighlightBusy { get; set; }

        public bool IsViewVisible
        {
            get { return _isViewVisible; }
            set { if (_isViewVisible != value) { _isViewVisible = value; RaisePropertyChanged("IsViewVisible"); } }
        }

        public string GroupBy
        {
            get { return _groupBy; }
            set
            {
                // Unknown grouping names and the current one are ignored, with no notification and
                // no refresh.
                if (_groupBy != value && GroupKeySelectors.ContainsKey(value))
                {
                    _groupBy = value;
                    RaisePropertyChanged("GroupBy");
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Reads the notes of the project again; a note that is gone loses its item.
        /// </summary>
        public void Refresh()
        {
            // Keeps public notes plus the private notes owned by the current identity; ToArray
            // fixes this set so the steps below all work on one snapshot.
            var notes = ProjectData.Notes.Where(n => !n.IsPrivate || n.Owner == Principal.Identity.Identifier).ToArray();
            // ToArray is needed because the loop removes entries from _items while walking its
            // keys. A vanished note's item has its handlers detached and leaves the selection
            // before it is dropped.
            foreach (var gone in _items.Keys.Except(notes).ToArray())
            {
                _items[gone].DetachEventHandlers();
                NotesListSelectedItems.Remove(_items[gone]);
                _items.Remove(gone);
            }
            // Only new notes get an item; existing items are kept and refreshed below, so their
            // state persists.
            foreach (var note in notes.Where(n => !_items.ContainsKey(n)))
                _items.Add(note, new NoteItem(note, this, ProjectData, Principal));
            foreach (var item in _items.Values)
                item.Refresh();

            // Expanded groups are remembered by key before the groups are rebuilt, so a group with
            // the same key comes back expanded and a key that first appears starts collapsed.
            // Example: grouped by Type with "Issue" expanded, a refresh that adds a note of a new
            // type keeps "Issue" open and shows the new group closed.
            var expanded = new HashSet<string>(_groups.Where(g => g.IsExpanded).Select(g => g.PropertyKey));
            _groups.Clear();
            // Groups are ordered by key with the default comparer, and notes within a group by
            // Created, newest first; PropertyValue is the key itself. Setting IsExpanded to true
            // in the initializer already refreshes Items once per expanded group, before the final
            // refresh below.
            _groups.AddRange(_items.Values.GroupBy(GroupKeySelectors[GroupBy]).OrderBy(g => g.Key).Select(g => new NoteGroup(this)
            {
                Property = GroupBy,
                PropertyKey = g.Key,
                PropertyValue = g.Key,
                Notes = g.OrderByDescending(n => n.Note.Created).ToArray(),
                Count = g.Count(),
                IsExpanded = expanded.Contains(g.Key),
            }));

            // Enumerates GetItems again so the view picks up the rebuilt groups.
            Items.Refresh();
            RaisePropertyChanged("Notes", "NoteGroups");
        }

        public void SelectNoteItems(IEnumerable<NoteItem> noteItems)
        {
            // Items that are not in the given set are deselected, and the selection set is
            // replaced rather than extended.
            var items = noteItems.ToArray();
            foreach (var item in _items.Values)
                item.IsSelected = items.Contains(item);
            NotesListSelectedItems.Clear();
            NotesListSelectedItems.UnionWith(items);
        }

        public void HighlightNoteItems(IEnumerable<NoteItem> noteItems)
        {
            // Works like selection but updates no collection; an empty sequence clears every
            // highlight.
            var items = noteItems.ToArray();
            foreach (var item in _items.Values)
                item.IsHighlighted = items.Contains(item);
        }

        [CommandHandler("NoteList.ToggleGroupExpandedState", typeof(object))]
        public void ToggleGroupExpandedState(object parameter)
        {
            // Parameters that are not a NoteGroup are ignored.
            var group = parameter as NoteGroup;
            if (group != null)
                group.IsExpanded = !group.IsExpanded;
        }

        private IEnumerable<object> GetItems()
        {
            // Yields each group header and, only for expanded groups, its notes; a note's comments
            // follow it only when that note is expanded. ToArray copies the groups, so a Refresh
            // that clears _groups during enumeration does not break this loop.
            foreach (var group in _groups.ToArray())
            {
                yield return group;
                if (group.IsExpanded)
                    foreach (var note in group.Notes)
                    {
                        yield return note;
                        if (note.IsExpanded)
                            foreach (var comment in note.AssociatedCommentItems)
                                yield return comment;
                    }
            }
        }
    }
}
