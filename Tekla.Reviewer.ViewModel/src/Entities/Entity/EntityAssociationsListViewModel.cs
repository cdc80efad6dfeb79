using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Collections;

using Tekla.BIM;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.Toolkit;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.WPF;

namespace Tekla.Reviewer.ViewModel.Entities.Entity
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;

    /// <summary>
    /// ViewModel for the all the issues, notes and documents that are associated to an entity.
    /// </summary>
    public sealed class EntityAssociationsListViewModel : BindingSource, IItemsListViewModel, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Model Part representing an entity.
        /// </summary>
        private ModelPart _modelPart;

        /// <summary>
        /// The project data root object.
        /// </summary>
        private IProjectData _projectData;

        /// <summary>
        /// The 3D Workspace.
        /// </summary>
        private IWorkspace _workspace;

        /// <summary>
        /// Note indicators.
        /// </summary>
        private readonly INoteIndicators _noteIndicators;

        /// <summary>
        /// Document indicators.
        /// </summary>
        private readonly IDocumentIndicators _documentIndicators;

        /// <summary>
        /// Issue indicators.
        /// </summary>
        private readonly IIssueIndicators _issueIndicators;

        /// <summary>
        /// Issues in the current project data.
        /// </summary>
        private readonly IssueList _issueList;

        /// <summary>
        /// Notes in the current project data.
        /// </summary>
        private readonly NoteList _noteList;

        /// <summary>
        /// Documents in the current project data.
        /// </summary>
        private readonly DocumentList _documentList;

        /// <summary>
        /// A variable used to store the grouping parameter name.
        /// </summary>
        private string groupBy = string.Empty;

        /// <summary>
        ///  A list containing grouped items.
        /// </summary>
        private readonly List<IItemsGroup> itemGroups = new List<IItemsGroup>();

        /// <summary>
        /// A dictionary containing the relation between the primitives and the respective ViewModel wrappers.
        /// </summary>
        private readonly Dictionary<object, IViewItemStates> viewModelItems =
            new Dictionary<object, IViewItemStates>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityAssociationsListViewModel"/> class.
        /// </summary>
        /// <param name="modelPart">The model part that represent an entity.</param>
        /// <param name="projectData">The project data root object.</param>
        /// <param name="workspace">The 3D Workspace.</param>
        /// <param name="noteIndicators">Note indicators.</param>
        /// <param name="documentIndicators">Document indicators.</param>
        /// <param name="issueIndicators">Issue indicators.</param>
        /// <param name="issueList">Issues in the current project data.</param>
        /// <param name="documentList">Documents in the current project data.</param>
        /// <param name="noteList">Notes in the current project data.</param>
        public EntityAssociationsListViewModel(
            ModelPart modelPart,
            IProjectData projectData,
            IWorkspace workspace,
            INoteIndicators noteIndicators,
            IDocumentIndicators documentIndicators,
            IIssueIndicators issueIndicators,
            IssueList issueList,
            DocumentList documentList,
            NoteList noteList)
        {
            if (modelPart == null)
            {
                throw new ArgumentNullException("modelPart");
            }

            if (projectData == null)
            {
                throw new ArgumentNullException("projectData");
            }

            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            if (noteIndicators == null)
            {
                throw new ArgumentNullException("noteIndicators");
            }

            if (documentIndicators == null)
            {
                throw new ArgumentNullException("documentIndicators");
            }

            if (issueIndicators == null)
            {
                throw new ArgumentNullException("issueIndicators");
            }

            if (issueList == null)
            {
                throw new ArgumentNullException("issueList");
            }

            if (documentList == null)
            {
                throw new ArgumentNullException("documentList");
            }

            if (noteList == null)
            {
                throw new ArgumentNullException("noteList");
            }

            this._modelPart = modelPart;
            this._projectData = projectData;
            this._workspace = workspace;
            this._noteIndicators = noteIndicators;
            this._documentIndicators = documentIndicators;
            this._issueIndicators = issueIndicators;
            this._issueList = issueList;
            this._noteList = noteList;
            this._documentList = documentList;

            // Items wraps a lazy iterator over itemGroups. Here itemGroups is still empty, so the
            // list shows nothing until Refresh fills the groups and calls Items.Refresh to
            // enumerate the iterator again.
            this.Items = new CollectionBindingSource<object> { ItemsSource = this.GetSortedAndGroupedItems() };

            this._projectData.Links.AddCollectionChangedHandler(this.OnLinksChanged);
            this._projectData.Issues.CollectionChanged += this.OnIssuesCollectionChanged;
            this._documentIndicators.Changed += this.OnDocumentIndicatorsChanged;
            this._noteIndicators.Changed += this.OnNoteIndicatorsChanged;
            this._issueIndicators.HiddenCollectionChanged += this.OnIssueIndicatorsVisibilityChanged;
            this._issueIndicators.Changed += this.OnIssueIndicatorsChanged;

            this.Refresh();

            // Tracking is turned on only after the first Refresh, so indicator events raised while
            // the list is being built do not update items or groups early.
            this.TrackChanges = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether the whether the changed made in the primitives indicators are tracked or not.
        /// </summary>
        public bool TrackChanges { get; set; }

        /// <summary>
        /// Gets the observable collection containing the grouped items.
        /// </summary>
        public CollectionBindingSource<object> Items { get; private set; }

        /// <summary>
        /// Gets the view item that wraps the given primitive.
        /// </summary>
        /// <param name="primitive">The primitive.</param>
        /// <returns>The view item, or null if the primitive is not in the list.</returns>
        public IViewItemStates this[Primitive primitive]
        {
            get
            {
                if (primitive == null)
                {
                    throw new ArgumentNullException("primitive");
                }

                IViewItemStates item;
                if (this.viewModelItems.TryGetValue(primitive, out item))
                {
                    return this.viewModelItems[primitive];
                }

                return null;
            }
        }

        #endregion

        public void Refresh()
        {
            // The old groups are copied before clearing because the new group objects start
            // collapsed. The copy is the only way to carry each group's IsExpanded over after the
            // rebuild.
            List<IItemsGroup> oldItemGroups = itemGroups.ToList();

            this.itemGroups.Clear();

            ((IList)this.itemGroups).AddRange(this.GetItemsGroups());

            // The groups must be in itemGroups before Items.Refresh and the Update calls run. The
            // iterator and all three Update methods look the groups up there and do nothing if a
            // group is missing.
            Items.Refresh();

            this.UpdateDocuments();
            
            this.UpdateNotes();

            this.UpdateIssuesVisibility();

            foreach (IItemsGroup itemsGroup in itemGroups)
            {
                var currentGroup = itemsGroup;

                // Old and new groups are matched by PropertyValue, the display string read from
                // resources. Two groups with the same text would share one expanded state, and a
                // group with no match keeps its default state.
                IItemsGroup oldItemsGroup = (from p in oldItemGroups
                                    where p.PropertyValue.Equals(currentGroup.PropertyValue)
                                    select p).FirstOrDefault();

                if(oldItemsGroup != null)
                {
                    itemsGroup.IsExpanded = oldItemsGroup.IsExpanded;
                }
            }
        }

        /// <summary>
        /// The the list of items.
        /// </summary>
        /// <returns>The list of items.</returns>
        public IEnumerable<object> GetItems()
        {
            foreach (Note note in this._projectData.GetLinkedNotes(this._modelPart.ReferenceObject)
                                                    .Where(n => !n.IsPrivate || this._noteList.Principal.Identity.Identifier == n.Owner))
            {
                // GetOrAdd keys the wrapper by the primitive itself, so a note gets the same
                // wrapper on every Refresh. Its selected, highlighted and expanded flags therefore
                // survive rebuilds. The indexer also finds items through this cache.
                yield return this.viewModelItems.GetOrAdd(note, i => this._noteList[note.Identifier]);
            }

            foreach (Issue issue in this.GetIssues(this._modelPart))
            {                
                // An issue linked to the part is shown only if the issue list has a wrapper for
                // it. Otherwise the lookup below would have nothing to return.
                if (this._issueList.Contains(issue))
                {
                    yield return this.viewModelItems.GetOrAdd(issue, i => this._issueList[issue]);
                }
            }

            foreach (DocumentFile documentFile in this._projectData.GetLinkedDocumentFiles(this._modelPart.ReferenceObject))
            {
                yield return this.viewModelItems.GetOrAdd(documentFile, i => this._documentList[documentFile]);
            }      
        }

        /// <summary>
        /// Removes the event handlers.
        /// </summary>
        public void Dispose()
        {
            this._documentIndicators.Changed -= this.OnDocumentIndicatorsChanged;
            this._noteIndicators.Changed -= this.OnNoteIndicatorsChanged;
            this._issueIndicators.HiddenCollectionChanged -= this.OnIssueIndicatorsVisibilityChanged;
            this._issueIndicators.Changed -= this.OnIssueIndicatorsChanged;
            this._projectData.Issues.CollectionChanged -= this.OnIssuesCollectionChanged;
            this._projectData.Links.RemoveCollectionChangedHandler(this.OnLinksChanged);
        }

        #region Private Methods

        /// <summary>
        /// Gets all the issues that are related to a entity.
        /// </summary>
        /// <param name="modelPart">The entity model part.</param>
        /// <returns>The issues related to the entity.</returns>
        private IEnumerable<Issue> GetIssues(ModelPart modelPart)
        {
            return this._projectData.Issues.Where(issue => issue.Entities.Contains(modelPart.Identifier));
        }

        /// <summary>
        /// Gets the list of item groups.
        /// </summary>
        /// <returns>The list of groups.</returns>
        private IEnumerable<object> GetItemsGroups()
        {
            var notesGroup = new NoteGroup(this);
            notesGroup.Property = "Type";
            notesGroup.PropertyKey = "Notes";
            notesGroup.PropertyValue = Application.Current.FindStringResource("Common.Notes");
            // Notes holds a deferred query, so each enumeration runs GetItems again and reflects
            // the current links. Count is taken once here and does not follow later changes until
            // the next Refresh.
            notesGroup.Notes = this.GetItems().OfType<NoteItem>();
            notesGroup.Count = this.GetItems().OfType<NoteItem>().Count();

            yield return notesGroup;

            var issuesGroup = new IssueGroup(this);
            issuesGroup.Property = "Type";
            issuesGroup.PropertyKey = "Issues";
            issuesGroup.PropertyValue = Application.Current.FindStringResource("Common.Conflicts");
            issuesGroup.Issues = this.GetItems().OfType<IssueWrapper>();
            issuesGroup.Count = this.GetItems().OfType<IssueWrapper>().Count();

            yield return issuesGroup;

            var documentsGroup = new DocumentGroup(this);
            documentsGroup.Property = "Type";
            documentsGroup.PropertyKey = "Documents";
            documentsGroup.PropertyValue = Application.Current.FindStringResource("Common.Documents");
            documentsGroup.Documents = this.GetItems().OfType<Document>();
            documentsGroup.Count = this.GetItems().OfType<Document>().Count();

            yield return documentsGroup;
        }

        /// <summary>
        /// Gets the list of items returned from the executed query.
        /// </summary>
        /// <returns>The list of items.</returns>
        private IEnumerable<object> GetSortedAndGroupedItems()
        {
            // While itemGroups is empty, for example at construction, the sequence yields nothing.
            // Once filled, the order is always notes, then documents, then issues, whatever order
            // GetItemsGroups produced the groups in.
            if (this.itemGroups.Count > 0)
            {
                IEnumerable<IItemsGroup> result = this.itemGroups;
                foreach (NoteGroup noteGroup in result.OfType<NoteGroup>())
                {
                    yield return noteGroup;

                    // A collapsed group yields only its header row, so its children disappear from
                    // the flat list without being removed from the group.
                    if (!noteGroup.IsExpanded)
                    {
                        continue;
                    }

                    // Notes are listed oldest first by Timestamp, while the comments under an
                    // expanded note are listed newest first by Created.
                    var notes = noteGroup.Notes.OfType<NoteItem>().OrderBy(i => i.Note.Timestamp);

                    foreach (var note in notes)
                    {
                        // The sort fields are written during enumeration, so they are refreshed
                        // each time Items enumerates. They are set before the note is yielded so
                        // the consumer sees current values.
                        note.SortProperty = note.Note.Timestamp;
                        note.SortPropertyValue = NoteItem.GetAgeGroupName(note.ModifiedAgeGroup);

                        yield return note;

                        if (!note.IsExpanded)
                        {
                            continue;
                        }

                        var comments = note.AssociatedCommentItems.OrderByDescending(i => i.Comment.Created);

                        foreach (CommentItem comment in comments)
                        {
                            yield return comment;
                        }
                    }
                }
                                
                foreach (DocumentGroup documentGroup in result.OfType<DocumentGroup>())
                {
                    yield return documentGroup;

                    if (!documentGroup.IsExpanded)
                    {
                        continue;
                    }

                    // Documents are ordered oldest first by the file Timestamp. Their SortProperty
                    // holds the age group name rather than the timestamp.
                    var documents = documentGroup.Documents.OfType<Document>().OrderBy(i => i.File.Timestamp);
                    foreach (Document document in documents)
                    {
                        document.SortProperty = Document.GetAgeGroupName(document.AgeGroup);

                        yield return document;
                    }
                }

                foreach (IssueGroup issueGroup in result.OfType<IssueGroup>())
                {
                    yield return issueGroup;

                    if (!issueGroup.IsExpanded)
                    {
                        continue;
                    }

                    var issues = issueGroup.Issues.OfType<IssueWrapper>().OrderBy(i => i.WrappedIssue.Timestamp);

                    foreach (IssueWrapper issue in issues)
                    {
                        yield return issue;
                    }
                }
            }
        }

        /// <summary>
        /// Selects and highlights the linked objects of the provided items.
        /// </summary>
        /// <param name="selected">The selected items.</param>
        public void Select(IEnumerable<IViewItemStates> selected)
        {
            // The list flags are set on every given item, including ones whose indicator is
            // hidden. Only the 3D selection below skips hidden ones.
            foreach (IViewItemStates item in selected)
            {
                item.IsSelected = true;
            }

            var objectsToSelect = new HashSet<ReferenceObject>();
            var issuesToSelect = new HashSet<Issue>();
            
            foreach (IViewItemStates item in selected)
            {
                if (IndicatorIsHidden(GetPrimitiveFromItem(item)))
                {
                    continue;
                }

                // Linked objects are added to the current workspace selection; Select never clears
                // what was selected before.
                objectsToSelect.UnionWith(this._projectData.GetLinkedReferenceObjects(GetPrimitiveFromItem(item)));

                if (item is IssueWrapper)
                {
                    // An issue also brings in the model parts of every entity it lists, besides
                    // its direct links. This lets a conflict select all parts involved.
                    objectsToSelect.UnionWith(this.GetReferenceObjectsOfIssue(new[] { (item as IssueWrapper).WrappedIssue }));
                    issuesToSelect.Add((item as IssueWrapper).WrappedIssue);
                }
            }

            this._workspace.Markups.Select(issuesToSelect.Select(issue => this._issueIndicators[issue]));
            this._workspace.Objects.Select(objectsToSelect);

            this.UpdateGroupsState();
        }

        /// <summary>
        /// Selects and highlights the linked objects of the provided items.
        /// </summary>
        /// <param name="selectedItems">The items containing the linked objects to select.</param>
        public void ReplaceSelected(IEnumerable<IViewItemStates> selectedItems)
        {
            // Every cached item is cleared first, so items not in selectedItems lose their flag.
            // This includes items from groups that are currently collapsed.
            foreach (var viewModelItem in this.viewModelItems.Values)
            {
                viewModelItem.IsSelected = false;
            }

            foreach (IViewItemStates item in selectedItems)
            {
                item.IsSelected = true;
            }

            var objectsToSelect = new HashSet<ReferenceObject>();

            foreach (IViewItemStates item in selectedItems)
            {
                if (IndicatorIsHidden(GetPrimitiveFromItem(item)))
                {
                    continue;
                }

                objectsToSelect.UnionWith(this._projectData.GetLinkedReferenceObjects(GetPrimitiveFromItem(item)));
            }

            // Issue entities are added for all selected issues here. Hidden issues are still
            // filtered out inside GetReferenceObjectsOfIssue.
            objectsToSelect.UnionWith(this.GetReferenceObjectsOfIssue(selectedItems.OfType<IssueWrapper>().Select(i => i.WrappedIssue)));

            // Markups are replaced with those of every selected issue, without the
            // hidden-indicator check that applies to linked objects.
            this._workspace.Markups.ReplaceSelected(selectedItems.OfType<IssueWrapper>().Select(i => i.WrappedIssue).Select(issue => this._issueIndicators[issue]));
            this._workspace.Objects.ReplaceSelected(objectsToSelect);

            this.UpdateGroupsState();
        }

        /// <summary>
        /// Toggle the isSelected values of the items.
        /// </summary>
        /// <param name="selected">The items to toggle.</param>
        public void ToggleSelected(IEnumerable<IViewItemStates> selected)
        {
            // Toggling flips each given item. The 3D selection is then rebuilt from every cached
            // item that is now selected, not only the toggled ones, and it replaces what the
            // workspace had.
            foreach (IViewItemStates item in selected)
            {
                item.IsSelected = !item.IsSelected;
            }

            var objectsToSelect = new HashSet<ReferenceObject>();
            var issuesToSelect = new HashSet<Issue>();

            foreach (IViewItemStates item in this.viewModelItems.Values)
            {
                if (item.IsSelected && !IndicatorIsHidden(GetPrimitiveFromItem(item)))
                {
                    objectsToSelect.UnionWith(this._projectData.GetLinkedReferenceObjects(GetPrimitiveFromItem(item)));

                    if (item is IssueWrapper)
                    {
                        objectsToSelect.UnionWith(this.GetReferenceObjectsOfIssue(new[] { (item as IssueWrapper).WrappedIssue }));
                        issuesToSelect.Add((item as IssueWrapper).WrappedIssue);
                    }
                }
            }

            this._workspace.Markups.ReplaceSelected(issuesToSelect.Select(issue => this._issueIndicators[issue]));
            this._workspace.Objects.ReplaceSelected(objectsToSelect);

            this.UpdateGroupsState();
        }

        /// <summary>
        /// Highlights the linked objects of the provided items.
        /// </summary>
        /// <param name="highlighted">The highlighted items.</param>
        public void ReplaceHighlighted(IEnumerable<IViewItemStates> highlighted)
        {
            // Highlight is exclusive: all cached items are cleared before the given ones are set.
            foreach (var viewModelItem in this.viewModelItems.Values)
            {
                viewModelItem.IsHighlighted = false;
            }

            foreach (IViewItemStates item in highlighted)
            {
                item.IsHighlighted = true;
            }

            var objectsToSelect = new HashSet<ReferenceObject>();
            var issuesToSelect = new HashSet<Issue>();

            foreach (IViewItemStates item in highlighted)
            {
                if (IndicatorIsHidden(GetPrimitiveFromItem(item)))
                {
                    continue;
                }

                objectsToSelect.UnionWith(this._projectData.GetLinkedReferenceObjects(GetPrimitiveFromItem(item)));
                
                if (item is IssueWrapper)
                {
                    objectsToSelect.UnionWith(this.GetReferenceObjectsOfIssue(new[] { (item as IssueWrapper).WrappedIssue }));
                    issuesToSelect.Add((item as IssueWrapper).WrappedIssue);
                }
            }

            this._workspace.Markups.ReplaceHighlighted(issuesToSelect.Select(issue => this._issueIndicators[issue]));

            this._workspace.Objects.ReplaceHighlighted(objectsToSelect);

            this.UpdateGroupsState();
        }

        /// <summary>
        /// Removes the highlight from all items and their linked objects.
        /// </summary>
        public void UnhighlightAll()
        {
            foreach (var viewModelItem in this.viewModelItems.Values)
            {
                viewModelItem.IsHighlighted = false;
            }

            // Markups and objects are both cleared, so highlights set by other views are removed
            // as well.
            this._workspace.Markups.UnhighlightAll();
            this._workspace.Objects.UnhighlightAll();

            this.UpdateGroupsState();
        }

        /// <summary>
        /// Updates the visible, selected and highlighted state of the notes.
        /// </summary>
        private void UpdateNotes()
        {                       
            var noteGroup = this.itemGroups.OfType<NoteGroup>().FirstOrDefault();

            if (noteGroup != null)
            {
                foreach (NoteItem noteItem in noteGroup.Notes)
                {
                    // Notes without an indicator are skipped and keep their previous visible,
                    // selected and highlighted values.
                    if (!this._noteIndicators.HasIndicator(noteItem.Note))
                    {
                        continue;
                    }

                    noteItem.IsVisible = !this._noteIndicators.IsHidden(noteItem.Note);

                    // Selected and highlighted are copied only for visible notes. A hidden note
                    // keeps whatever selection state it had before it was hidden.
                    if (noteItem.IsVisible)
                    {
                        noteItem.IsSelected = this._noteIndicators.IsSelected(noteItem.Note);
                        noteItem.IsHighlighted = this._noteIndicators.IsHighlighted(noteItem.Note);
                    }
                }

                // Group visibility is three-state. For example, with 2 of 3 notes visible the
                // group gets null, shown as partly visible.
                noteGroup.IsVisible = AreVisible(noteGroup.Notes);

                this.UpdateGroupsState();
            }
        }

        /// <summary>
        /// Updates the visible, selected and highlighted state of the documents.
        /// </summary>
        private void UpdateDocuments()
        {
            var documentGroup = this.itemGroups.OfType<DocumentGroup>().FirstOrDefault();

            if (documentGroup != null)
            {
                foreach (Document documentItem in documentGroup.Documents)
                {
                    if (!this._documentIndicators.HasIndicator(documentItem.File))
                    {
                        continue;
                    }

                    documentItem.IsVisible = !this._documentIndicators.IsHidden(documentItem.File);

                    if (documentItem.IsVisible)
                    {
                        documentItem.IsSelected = this._documentIndicators.IsSelected(documentItem.File);
                        documentItem.IsHighlighted = this._documentIndicators.IsHighlighted(documentItem.File);
                    }
                }

                documentGroup.IsVisible = AreVisible(documentGroup.Documents);

                this.UpdateGroupsState();
            }
        }

        /// <summary>
        /// Updates the visible state of the issues.
        /// </summary>
        private void UpdateIssuesVisibility()
        {
            var issueGroup = this.itemGroups.OfType<IssueGroup>().FirstOrDefault();

            if (issueGroup != null)
            {
                foreach (IssueWrapper issueItem in issueGroup.Issues)
                {
                    // The indexer returns null for an issue without a markup. Such issues keep
                    // their previous visibility.
                    if (this._issueIndicators[issueItem.WrappedIssue] != null)
                    {
                        issueItem.IsVisible = !this._issueIndicators.IsHidden(issueItem.WrappedIssue);
                    }
                }

                issueGroup.IsVisible = AreVisible(issueGroup.Issues);

                this.UpdateGroupsState();
            }
        }

        /// <summary>
        /// Determines whether all, some or none of the items are visible.
        /// </summary>
        /// <param name="documents">The items to check.</param>
        /// <returns>True if all are visible, null if some are visible, false if none is visible.</returns>
        private static bool? AreVisible(IEnumerable<IViewItemStates> documents)
        {
            // With no items, All returns true, so an empty group counts as fully visible.
            if (documents.All(i => i.IsVisible))
            {
                return true;
            }

            if (documents.Any(i => i.IsVisible))
            {
                return null;
            }    
            
            return false;
        }

        /// <summary>
        /// Gets the reference objects of the issues.
        /// </summary>
        /// <param name="issues">The issues from which we want to get the reference objects.</param>
        /// <returns>List of reference objects of the visible issues.</returns>
        private IEnumerable<ReferenceObject> GetReferenceObjectsOfIssue(IEnumerable<Issue> issues)
        {
            var objectsToSelect = new HashSet<ReferenceObject>(); 
            
            // Hidden issues add no parts, so a hidden conflict never selects or highlights its
            // entities.
            foreach (Issue issue in issues.Where(issue => !this._issueIndicators.IsHidden(issue)))
            {
                // One entity identifier can map to several parts, and each part's reference object
                // is added. The HashSet removes duplicates across issues.
                objectsToSelect.UnionWith(issue.Entities.SelectMany(id => this._projectData.ModelParts.GetParts(id)).Select(part => part.ReferenceObject));
            }

            return objectsToSelect;
        }

        /// <summary>
        /// Determines whether the indicator of the primitive is hidden.
        /// </summary>
        /// <param name="primitive">The note, document file or issue.</param>
        /// <returns>True if the indicator is hidden; otherwise false.</returns>
        private bool IndicatorIsHidden(Primitive primitive)
        {
            var note = primitive as Note;
            var documentFile = primitive as DocumentFile;
            var issue = primitive as Issue;

            if (note != null)
            {
                return this._noteIndicators.IsHidden(note);
            }

            if (documentFile != null)
            {
                return this._documentIndicators.IsHidden(documentFile);
            }

            // Any other primitive type, or null, counts as not hidden.
            return issue != null && this._issueIndicators.IsHidden(issue);
        }

        /// <summary>
        /// Gets the respective primitive of an item in the list of notes.
        /// </summary>
        /// <param name="item">The item in the list of notes.</param>
        /// <returns>The primitive associated with the item in the list of notes.</returns>
        private static Primitive GetPrimitiveFromItem(IViewItemStates item)
        {
            var noteItem = item as NoteItem;
            var documentItem = item as Document;
            var issueItem = item as IssueWrapper;

            if (noteItem != null)
            {
                return noteItem.Note;
            }

            if (documentItem != null)
            {
                return documentItem.File;
            }

            if (issueItem != null)
            {
                return issueItem.WrappedIssue;
            }

            // Items that are not notes, documents or issues, such as comment items, map to null.
            return null;
        }

        /// <summary>
        /// Sets each group as highlighted when any of its items is highlighted, and as selected when all of its items are selected.
        /// </summary>
        private void UpdateGroupsState()
        {
            // A group is highlighted when any item is highlighted and selected only when all are.
            // An empty group, through All, is always marked selected.
            foreach (IItemsGroup itemsGroup in this.itemGroups)
            {
                var noteGroup = itemsGroup as NoteGroup;
                if (noteGroup != null)
                {
                    noteGroup.IsHighlighted = noteGroup.Notes.Any(n => n.IsHighlighted);
                    noteGroup.IsSelected = noteGroup.Notes.All(n => n.IsSelected);
                }

                var documentGroup = itemsGroup as DocumentGroup;
                if (documentGroup != null)
                {
                    documentGroup.IsHighlighted = documentGroup.Documents.Any(n => n.IsHighlighted);
                    documentGroup.IsSelected = documentGroup.Documents.All(n => n.IsSelected);
                }

                var issueGroup = itemsGroup as IssueGroup;
                if (issueGroup != null)
                {
                    issueGroup.IsHighlighted = issueGroup.Issues.Any(n => n.IsHighlighted);
                    issueGroup.IsSelected = issueGroup.Issues.All(n => n.IsSelected);
                }
            }
        }

        #endregion        

        #region Events

        /// <summary>
        /// Handles the issue collection changed event.
        /// <remarks>
        /// This is necessary when the issues create by the current user are not added to the graphic workspace and not to the issue collection.
        /// In this case, the list of issues displayed in the tree will not be refreshed unless we do it manually.
        /// </remarks>
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnIssuesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the issue collection rebuilds the whole list, because issues are found
            // by scanning every issue's Entities for this part.
            this.Refresh();
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnLinksChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnIssueIndicatorsChanged(object sender, EventArgs e)
        {
            // While tracking is off, the item flags are not updated, and neither is the group
            // state.
            if (this.TrackChanges)
            {
                var visualStateChangedEventArgs = e as VisualStateChangedEventArgs<IMarkup>;

                if (visualStateChangedEventArgs != null)
                {
                    // Markups whose issue is not cached in this list give a null item and are
                    // dropped, so issues on other parts are ignored.
                    foreach (var item in visualStateChangedEventArgs.Selected.Select(i => this[this._issueIndicators.GetIssue(i)]).Where(i => i != null))
                    {
                        item.IsSelected = true;
                    }

                    foreach (var item in visualStateChangedEventArgs.Unselected.Select(i => this[this._issueIndicators.GetIssue(i)]).Where(i => i != null))
                    {
                        item.IsSelected = false;
                    }

                    foreach (var item in visualStateChangedEventArgs.Highlighted.Select(i => this[this._issueIndicators.GetIssue(i)]).Where(i => i != null))
                    {
                        item.IsHighlighted = true;
                    }

                    foreach (var item in visualStateChangedEventArgs.Unhighlighted.Select(i => this[this._issueIndicators.GetIssue(i)]).Where(i => i != null))
                    {
                        item.IsHighlighted = false;
                    }
                }

                this.UpdateGroupsState();
            }
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnDocumentIndicatorsChanged(object sender, EventArgs e)
        {
            // Document and note events re-read all indicator states for their group rather than
            // using the event data.
            if (this.TrackChanges)
            {
                this.UpdateDocuments();
            }
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnNoteIndicatorsChanged(object sender, EventArgs e)
        {
            if (this.TrackChanges)
            {
                this.UpdateNotes();
            }
        }

        /// <summary>
        /// Handles the changed event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnIssueIndicatorsVisibilityChanged(object sender, EventArgs e)
        {
            if (this.TrackChanges)
            {
                this.UpdateIssuesVisibility();    
            }
        }                              

        #endregion
    }
}
