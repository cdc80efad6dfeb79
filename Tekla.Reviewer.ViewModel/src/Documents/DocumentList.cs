using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using System.Windows;
using System.Collections;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF;
using Tekla.WPF.Composition;
using DocumentFile = Tekla.Reviewer.Primitives.DocumentFile;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.ViewModel.Documents
{
	/// <summary>
	/// Represents a collection of documents.
	/// </summary>
	[Export(typeof(DocumentList))]
	public sealed class DocumentList : BindingSource, IItemsListViewModel, IPartImportsSatisfiedNotification
	{
		#region Private fields

		private string groupBy = string.Empty;
		private string sortBy = string.Empty;
		private bool sortDescending;
		private readonly List<DocumentGroup> documentGroups = new List<DocumentGroup>();
		private readonly Dictionary<DocumentFile, Document> documents = new Dictionary<DocumentFile, Document>();
		private readonly Dictionary<string, Func<Document, string>> groupKeySelectors;
		private readonly Dictionary<string, Func<string, string>> groupValueSelectors;
		private readonly Dictionary<string, Func<Document, string>> sortKeySelectors;
		private readonly Dictionary<string, Func<Document, string>> sortValueSelectors;
		private readonly Dictionary<string, string[]> sortingOptions;
		private readonly Dictionary<string, string> defaultSortBy;
		private readonly string name = Application.Current.FindStringResource("Common.Name");
		private readonly string type = Application.Current.FindStringResource("Common.Type");
		private readonly string author = Application.Current.FindStringResource("Common.Author");
		private readonly string ageGroup = Application.Current.FindStringResource("DocumentList.AgeGroup");
		private readonly string tags = Application.Current.FindStringResource("Common.Tags");

		#endregion Private fields

		#region ctors
		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentList"/> class.
		/// </summary>
		public DocumentList()
		{
			groupKeySelectors = new Dictionary<string, Func<Document, string>>
			{
				{ type, i => i.Type },
				{ author, i => i.Author },
				{ ageGroup, i => i.AgeGroup },
				{ tags, i => i.File.Tags }
			};
			groupValueSelectors = new Dictionary<string, Func<string, string>>
			{
				{ type, i => i },
				{ author, i => i },
				{ ageGroup, i => Document.GetAgeGroupName(i) },
				{ tags, i => i }
			};
			// The empty key lets a blank SortBy still sort by file name instead of leaving the
			// order unsorted.
			sortKeySelectors = new Dictionary<string, Func<Document, string>>
			{
				{ string.Empty, i => i.FileName },
				{ name, i => i.FileName },
				{ type, i => i.Type },
				{ author, i => i.Author },
				{ ageGroup, i => i.AgeGroup },
				{ tags, i => i.File.Tags }
			};
			sortValueSelectors = new Dictionary<string, Func<Document, string>>
			{
				{ string.Empty, i => i.FileName },
				{ name, i => i.FileName },
				{ type, i => i.Type },
				{ author, i => i.Author },
				{ ageGroup, i => Document.GetAgeGroupName(i.AgeGroup) },
				{ tags, i => i.File.Tags }
			};
			// The empty key holds the options used when no known property is grouped on; every
			// other entry leaves out its own property, since sorting within a group by the
			// grouping key would be pointless.
			sortingOptions = new Dictionary<string, string[]>
			{
				{ string.Empty, new[] { type, name, author, ageGroup, tags} },
				{ type, new[] { name, author, ageGroup, tags } },
				{ author, new[] { name, type, ageGroup, tags } },
				{ ageGroup, new[] { name, type, author, tags } },
				{ tags, new[] { name, type, author, ageGroup } },
			};
			defaultSortBy = new Dictionary<string, string>
			{
				{ type, name },
				{ author, name },
				{ ageGroup, name },
				{ tags, name },
			};
			// Items wraps a lazy iterator, so each Items.Refresh re-runs the sort and grouping
			// against the current documentGroups, SortBy and SortDescending.
			Items = new CollectionBindingSource<object>
			{
				ItemsSource = GetSortedAndGroupedItems()
			};
			GroupingOptions = new CollectionBindingSource<string>
			{
				ItemsSource = groupKeySelectors.Keys
			};
			SortingOptions = new CollectionBindingSource<string>();
			
		}
		#endregion ctors

		#region Methods

		#region Event handlers

		/// <summary>
		/// Adds given documents.
		/// </summary>
		[CommandHandler("AddDocuments")]
		public void AddDocuments()
		{
			if (Projects.ActiveProject == null)
				return;

			var args = new SelectPathEventArgs();
			SelectingFileToAdd.Raise(this, args);

			// A cancelled dialog or an empty primary path stops the whole batch, even if Paths is
			// not empty.
			if (args.Cancel || string.IsNullOrEmpty(args.Path))
				return;

			foreach (var filePath in args.Paths)
			{
				try
				{
					using (var fileStream = File.OpenRead(filePath))
					{
						Add(filePath, fileStream);
					}
				}
				catch (IOException e)
				{
					DebugOutput.WriteLine(this, "Failed to add the document: '{0}', reason: {1}", filePath, e.Message);
					MessageBox.ShowError(string.Format(Application.Current.FindStringResource("Common.ImportFileFailed"), filePath, e.Message));
				}
			}
		}

		/// <summary>
		/// Gets or sets the Projects instance.
		/// </summary>
		[Import(typeof(IProjects))]
		public IProjects Projects { private get; set; }

		/// <summary>
		/// Gets or sets the ProjectData instance.
		/// </summary>
		[Import(typeof(IProjectData))]
		public IProjectData ProjectData { private get; set; }

		/// <summary>
		/// Gets or sets the ProjectManagement instance.
		/// </summary>
		[Import(typeof(ProjectManagement))]
		public ProjectManagement ProjectManagement { private get; set; }

		/// <summary>
		/// Gets or sets the ModelList instance.
		/// </summary>
		[Import(typeof(ModelList))]
		public ModelList ModelList { private get; set; }

		[Import(typeof(IWorkspace))]
		public IWorkspace Workspace { private get; set; }

		[Import(typeof(IDocumentIndicators))]
		public IDocumentIndicators DocumentIndicators { private get; set; }
		
		/// <summary>
		/// Removes the given document.
		/// </summary>
		/// <param name="document">The document to remove.</param>
		[CommandHandler("RemoveDocument", typeof(Document))]
		public void RemoveDocument(Document document)
		{
			if (document == null)
				return;

			var eventArgs = new CancelEventArgs<Document>(document);
			Removing.Raise(this, eventArgs);

			if (!eventArgs.Cancel)
				Remove(document);
		}

		/// <summary>
		/// Removes the given document.
		/// </summary>
		/// <param name="document">The document to remove.</param>
		[CommandHandler("RemoveDocument", typeof(DocumentFile))]
		public void RemoveDocument(DocumentFile document)
		{
			if (document == null)
				return;

			RemoveDocument(this[document]);
		}

		/// <summary>
		/// Removes the given document.
		/// </summary>
		/// <param name="item">The document to remove.</param>
		[CommandHandler("RemoveDocument", typeof(IEnumerable))]
		public void RemoveDocument(IEnumerable item)
		{
			if (item == null)
				return;

			// Documents and document files in the selection are reduced to one set of files, so an
			// item selected in both forms is removed only once.
			var selectedDocuments = new HashSet<DocumentFile>();
			selectedDocuments.UnionWith(item.OfType<DocumentFile>());
			selectedDocuments.UnionWith(item.OfType<Document>().Select(d => d.File));

			foreach(var selectedDocument in selectedDocuments)
			{
				RemoveDocument(selectedDocument);
			}
		}

		/// <summary>
		/// Toggles the visibility of the given document's marked up areas.
		/// </summary>
		/// <param name="document">The document whose marked up areas' visibility to toggle.</param>
		[CommandHandler("DocumentCommands.ToggleMarkups", typeof(Document))]
		public void ToggleVisibility(Document document)
		{
			if (document == null)
				return;

			if (DocumentIndicators.IsHidden(document.File))
				DocumentIndicators.Unhide(new[] { document.File });
			else
				DocumentIndicators.Hide(new[] { document.File });
		}

		/// <summary>
		/// Toggles the visibility of the given group's documents' marked up areas.
		/// </summary>
		/// <param name="documentGroup">The group whose documents' marked up areas' visibility to toggle.</param>
		[CommandHandler("DocumentCommands.ToggleMarkups", typeof(DocumentGroup))]
		public void ToggleVisibility(DocumentGroup documentGroup)
		{
			if (documentGroup == null)
				return;

			var documentsOfGroup = new HashSet<DocumentFile>(documentGroup.Documents.Select(n => n.File));
			// If every document in the group is hidden, all are shown; otherwise, including a
			// partly hidden group, all are hidden.
			if (documentsOfGroup.All(i => DocumentIndicators.IsHidden(i)))
				DocumentIndicators.Unhide(documentsOfGroup);
			else
				DocumentIndicators.Hide(documentsOfGroup);
		}

		/// <summary>
		/// Toggles the given group's <see cref="DocumentGroup.IsExpanded"/> property.
		/// </summary>
		/// <param name="parameter">The group whose IsExpanded property to toggle.</param>
		[CommandHandler("DocumentList.ToggleGroupExpandedState", typeof(object))]
		public void ToggleIsExpanded(object parameter)
		{
			var group = parameter as DocumentGroup;
			if (group != null)
				group.IsExpanded = !group.IsExpanded;
		}

		[CommandHandler("LinkSelected", typeof(Document))]
		public void LinkToSelectedObjects(Document document)
		{
			if ( document != null )
			{
				// Links the document to its current objects plus the selected ones, keeping only
				// objects that resolve to a part with geometry; the resulting list replaces the
				// document's part links.
				var identifiers = document.AssociatedEntities.Union(Workspace.Objects.Selected)
					.Select(referenceObject => new {referenceObject, part = ProjectData.ModelParts.GetPart(referenceObject)})
					.Where(a => a.part != null && a.part.HasGeometry).Select(a => a.part.Identifier);

				ProjectData.UpdateLinks(LinkTypeNames.Parts, document.File.Identifier, identifiers.ToList());
			}
		}
		
		[CommandHandler("LinkToSelectedObjects", typeof(IEnumerable))]
		public void LinkToSelectedObjects(IEnumerable selectedDocuments)
		{
			if ( selectedDocuments == null )
				return;

			// Throws KeyNotFoundException for a file that has no cached Document yet.
			selectedDocuments.OfType<DocumentFile>().ForEach(documentFile => LinkToSelectedObjects(this.documents[documentFile]));
		}

		[CommandHandler("UnlinkSelected", typeof(Document))]
		public void UnlinkSelected(Document document)
		{
			if ( document != null )
			{
				// Keeps the current associations that are not selected and writes them back as the
				// full link list, which removes the selected objects.
				var identifiers = document.AssociatedEntities.Except(document.AssociatedEntities.Intersect(Workspace.Objects.Selected))
					.Select(referenceObject => new {referenceObject, part = ProjectData.ModelParts.GetPart(referenceObject)})
					.Where(a => a.part != null).Select(a => a.part.Identifier);
				
				ProjectData.UpdateLinks(LinkTypeNames.Parts, document.File.Identifier, identifiers.ToList());
			}
		}

		/// <summary>
		/// Occurs when a documents file needs to be selected.
		/// </summary>
		public event EventHandler<SelectPathEventArgs> SelectingFileToAdd;

		/// <summary>
		/// Occurs when a file is being copied to <see cref="ProjectData" />.Files.
		/// </summary>
		public event EventHandler<CopyFileEventArgs> AddingToFiles;

		/// <summary>
		/// Occurs when adding a file to <see cref="ProjectData" />.Files - finished.
		/// </summary>
		public event EventHandler<PathEventArgs> AddedToFiles;

		/// <summary>
		/// Occurs before a document is removed.
		/// </summary>
		public event EventHandler<CancelEventArgs<Document>> Removing;

		/// <summary>
		/// Occurs when a document is removed.
		/// </summary>
		public event EventHandler<EventArgs<Document>> Removed;

		#endregion Event handlers

		/// <summary>
		/// Removes the given document.
		/// </summary>
		/// <param name="document">The document to remove.</param>
		public void Remove(Document document)
		{
			if (document == null)
				return;

			// Remove the document from all of the links it has.
			ProjectData.RemoveLinks(document.File.Identifier);
			ProjectData.DocumentFiles.Remove(document.File);
			documents.Remove(document.File);
			RemoveFile(document.File);
			Removed.Raise(this, new EventArgs<Document>(document));
		}

		/// <summary>
		/// Forces refresh.
		/// </summary>
		public void Refresh()
		{
			// The old groups are snapshotted before rebuilding so each new group with the same
			// displayed value can inherit its expanded state; groups with no earlier counterpart
			// keep their default.
			var existingGroups = documentGroups.ToList();
			documentGroups.Clear();
			documentGroups.AddRange(GetDocumentGroups());
			Items.Refresh();

			// Save isExpanded state from previous group by key value.
			foreach (var documentGroup in documentGroups)
			{
				// Matching is on PropertyValue, the display text, so two keys that map to the same
				// text share one expanded state.
				var existingGroup = existingGroups.FirstOrDefault(p => p.PropertyValue.Equals(documentGroup.PropertyValue));
				if (existingGroup != null)
					documentGroup.IsExpanded = existingGroup.IsExpanded;
			}
		}

		/// <summary>
		/// Adds a new document file based on the given stream.
		/// </summary>
		/// <param name="pathToFile">Path to the document file that is to be added to this instance.</param>
		/// <param name="stream">The file stream to base the new document file on.</param>
		/// <returns>The new document file.</returns>
		public DocumentFile Add(string pathToFile, Stream stream)
		{
			// Each added file gets a new identifier-based name inside the project's files folder,
			// keeping the source extension, so copies never collide with the user's original name.
			if (!Directory.Exists(Projects.ActiveProject.FilesDirectoryPath))
				Directory.CreateDirectory(Projects.ActiveProject.FilesDirectoryPath);

			//Create File name:
			//Copy file to project directory:

			var fileName = Path.GetFileName(Primitive.CreateIdentifier(DocumentFile.LibraryName)) + Path.GetExtension(pathToFile);
			var targetFileLocation = Path.Combine(Projects.ActiveProject.FilesDirectoryPath, fileName);

			var addingToFiles = new CopyFileEventArgs(pathToFile, targetFileLocation);

			AddingToFiles.Raise(this, addingToFiles);

			// A handler may cancel the copy or redirect it by changing PathToTargetFile; an empty
			// target also counts as cancelled.
			if (addingToFiles.Cancel || string.IsNullOrEmpty(addingToFiles.PathToTargetFile))
				return null;

			try
			{
				// A target already registered as a document is overwritten in place, and only its
				// source location is updated; no new entry is added and AddedToFiles is not
				// raised.
				var existingFile = ProjectData.DocumentFiles.FirstOrDefault(i => string.Equals(i.Location, addingToFiles.PathToTargetFile, StringComparison.InvariantCultureIgnoreCase));
				if (existingFile != null)
				{
					// Clears read-only and similar attributes so that the open for writing does
					// not fail.
					if ( File.Exists(addingToFiles.PathToTargetFile) )
						File.SetAttributes(addingToFiles.PathToTargetFile, FileAttributes.Normal);

					using (var destination = File.Create(addingToFiles.PathToTargetFile))
					{
						stream.CopyTo(destination);
					}

					existingFile.OriginalLocation = addingToFiles.PathToSourceFile;

				}
				else
				{
					// A model file stored at the same target path is removed from the model list
					// before the document takes its place.
					ReplaceExistingModels(addingToFiles.PathToTargetFile);

					if (!Directory.Exists(Path.Combine(Primitive.DefaultRootFolder, DocumentFile.LibraryName)))
						Directory.CreateDirectory(Path.Combine(Primitive.DefaultRootFolder, DocumentFile.LibraryName));

					using (var destination = File.OpenWrite(addingToFiles.PathToTargetFile))
					{
						stream.CopyTo(destination);
					}

					var addedFile = new DocumentFile(addingToFiles.PathToTargetFile) { OriginalLocation = addingToFiles.PathToSourceFile };
					existingFile = addedFile;

					ProjectData.DocumentFiles.Add(existingFile);
					AddedToFiles.Raise(this, new PathEventArgs(addingToFiles.PathToTargetFile));
				}

				return existingFile;
			}
			catch (Exception ex)
			{
				MessageBox.ShowError(string.Format(Application.Current.FindStringResource("Common.ImportFileFailed"), addingToFiles.PathToSourceFile, ex.Message));
				DebugOutput.WriteLine(this, "Failed to add document file {0}. {1}", addingToFiles.PathToSourceFile, ex.Message);
			}
			return null;
		}

		private void ReplaceExistingModels(string pathToTargetFile)
		{
			var existingModelFile = ProjectData.ModelFiles.FirstOrDefault(i => string.Equals(i.Location, pathToTargetFile, StringComparison.InvariantCultureIgnoreCase));
			if (existingModelFile != null)
				ModelList.Remove(existingModelFile);
		}

		#endregion Methods

		#region Properties

		/// <summary>
		/// Gets a <see cref="Document" /> associated with the given document file.
		/// </summary>
		/// <param name="documentFile">Document file to get the item for.</param>
		/// <returns>The <see cref="Document" /> associated with the given document file.</returns>
		public Document this[DocumentFile documentFile]
		{
			get
			{
				if (documentFile == null)
					throw new ArgumentNullException("documentFile");

				return documents[documentFile];
			}
		}

		/// <summary>
		/// Gets or sets the property by which to group items.
		/// </summary>
		public string GroupBy
		{
			get
			{
				return groupBy;
			}
			// A known grouping swaps in the sorting options that exclude the grouped property and
			// resets the sort to the name. Free-form text gets the full option list and also sorts
			// by name.
			set
			{
				if (groupBy != value)
				{
					if (groupKeySelectors.ContainsKey(value))
					{
						SortingOptions.ItemsSource = sortingOptions.GetValueOrDefault(value);
						sortBy = defaultSortBy.GetValueOrDefault(value) ?? string.Empty;
					}
					else
					{
						SortingOptions.ItemsSource = sortingOptions.GetValueOrDefault(string.Empty);
						sortBy = name;
					}
					groupBy = value;
					// SortBy changed as a side effect, so both properties are announced before the
					// list is rebuilt.
					RaisePropertyChanged("GroupBy", "SortBy");
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the property by which to sort items.
		/// </summary>
		public string SortBy
		{
			get
			{
				return sortBy;
			}
			set
			{
				if (sortBy != value)
				{
					sortBy = value;
					RaisePropertyChanged("SortBy");
					Items.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the items are sorted in a descending order.
		/// </summary>
		public bool SortDescending
		{
			get
			{
				return sortDescending;
			}
			set
			{
				if (sortDescending != value)
				{
					sortDescending = value;
					RaisePropertyChanged("SortDescending");
					Items.Refresh();
				}
			}
		}

		/// <summary>
		/// Gets the documents in this instance.
		/// </summary>
		public IEnumerable<Document> Documents
		{
			get
			{
				return documents.Values;
			}
		}

		/// <summary>
		/// Gets the document groups in this instance.
		/// </summary>
		public IEnumerable<DocumentGroup> DocumentGroups
		{
			get
			{
				return documentGroups;
			}
		}

		///<summary>
		/// Gets the items in this instance.
		/// Items contains all documents and documentgroups in the document list.
		///</summary>
		public CollectionBindingSource<object> Items { get; private set; }

		/// <summary>
		/// Gets the options by which the items can be grouped.
		/// </summary>
		public CollectionBindingSource<string> GroupingOptions { get; private set; }

		/// <summary>
		/// Gets the options by which the items can be sorted.
		/// </summary>
		public CollectionBindingSource<string> SortingOptions { get; private set; }

		#endregion Properties

		#region Private methods

		/// <summary>
		/// Wraps each project document file in a cached Document, creating it on first sight and
		/// marking it visible, so repeated enumerations reuse the same instances and keep their
		/// state.
		/// </summary>
		private IEnumerable<Document> GetDocuments()
		{
			foreach (var documentFile in ProjectData.DocumentFiles)
			{
				yield return documents.GetOrAdd(documentFile, i => new Document(i, ProjectData, this) { IsVisible = true });
			}
		}

		/// <summary>
		/// Known property names group by that property's key, ordered by key. Any other non-blank
		/// text is treated as search words, giving a "match" group first and a "no match" group
		/// second. Blank text yields no groups.
		/// </summary>
		private IEnumerable<DocumentGroup> GetDocumentGroups()
		{
			var selectKey = groupKeySelectors.GetValueOrDefault(GroupBy);
			var selectValue = groupValueSelectors.GetValueOrDefault(GroupBy);
			if (selectKey != null && selectValue != null)
			{
				// Group by property name.
				foreach (var documentGroup in GetDocuments().GroupBy(selectKey).OrderBy(i => i.Key))
				{
					yield return new DocumentGroup(this)
					{
						Property = GroupBy,
						PropertyKey = documentGroup.Key,
						PropertyValue = selectValue(documentGroup.Key),
						Documents = documentGroup,
						IsVisible = AreVisible(documentGroup),
						Count = documentGroup.Count()
					};
				}
			}
			else if (!string.IsNullOrWhiteSpace(GroupBy))
			{
				// Group by words from free-form text.
				var words = GroupBy.Split(WordSeparators, StringSplitOptions.RemoveEmptyEntries);
				// Documents are split on whether they match every word; either group is omitted
				// when no document falls into it.
				var groupedDocuments = GetDocuments().GroupBy(i => i.MatchAll(words));
				foreach (var matchingSet in groupedDocuments.Where(i => i.Key))
				{
					yield return new DocumentGroup(this)
					{
						Property = GroupBy,
						PropertyKey = "0",
						PropertyValue = Application.Current.FindStringResource("Common.Match"),
						Documents = matchingSet,
						IsExpanded = true,
						IsVisible = AreVisible(matchingSet),
						Count = matchingSet.Count()
					};
				}
				foreach (var nonMatchingSet in groupedDocuments.Where(i => !i.Key))
				{
					yield return new DocumentGroup(this)
					{
						Property = GroupBy,
						PropertyKey = "1",
						PropertyValue = Application.Current.FindStringResource("Common.NoMatch"),
						Documents = nonMatchingSet,
						IsVisible = AreVisible(nonMatchingSet),
						Count = nonMatchingSet.Count()
					};
				}
			}
		}

		/// <summary>
		/// Yields each group header followed by its documents only when the group is expanded;
		/// collapsed groups contribute only the header. With no groups, all documents are listed
		/// flat.
		/// </summary>
		private IEnumerable<object> GetSortedAndGroupedItems()
		{
			var selectKey = sortKeySelectors.GetValueOrDefault(SortBy);
			var selectValue = sortValueSelectors.GetValueOrDefault(SortBy);
			if (documentGroups.Count > 0)
			{
				// Reads the field's current contents at enumeration time; Refresh replaces the
				// contents in place, not the list instance.
				var documentGroups = this.documentGroups;

				foreach (var documentGroup in documentGroups)
				{
					yield return documentGroup;
					if (documentGroup.IsExpanded)
					{
						var documents = documentGroup.Documents;
						if (selectKey != null)
							documents = SortDescending ? documents.OrderByDescending(selectKey) : documents.OrderBy(selectKey);

						foreach (var document in documents)
						{
							// SortProperty gets the display text for the current sort key, e.g. an
							// age group name instead of its raw key, so the row shows what it is
							// sorted by.
							document.SortProperty = selectValue != null ? selectValue(document) : null;
							yield return document;
						}
					}
				}
			}
			else
			{
				var documents = GetDocuments();
				if (selectKey != null)
					documents = this.sortDescending ? documents.OrderByDescending(selectKey) : documents.OrderBy(selectKey);

				foreach (var document in documents)
				{
					yield return document;
				}
			}
		}

		/// <summary>
		/// Deletion failures are only logged, so the document stays removed from the project even
		/// if its file remains on disk.
		/// </summary>
		private void RemoveFile(ReferencePrimitive file)
		{
			var fileLocation = file.Location;
			try
			{
				if (File.Exists(fileLocation))
				{
					File.SetAttributes(fileLocation, FileAttributes.Normal);
					File.Delete(fileLocation);
				}
			}
			catch (Exception e)
			{
				DebugOutput.WriteLine(this, "Cannot remove file {0}: {1}", fileLocation, e.Message);
			}
		}

		/// <summary>
		/// Returns true when all documents are visible, false when none are, and null for a mix; an
		/// empty set counts as all visible.
		/// </summary>
		private static bool? AreVisible(IEnumerable<Document> documents)
		{
			if (documents.All(i => i.IsVisible))
				return true;

			if (documents.Any(i => i.IsVisible))
				return null;

			return false;
		}

		#endregion Private methods

		/// <summary>
		/// Called when all exports are satisfied.
		/// </summary>
		public void OnImportsSatisfied()
		{
			// Clearing the cache on deactivation stops Documents from the previous project
			// surviving into the next one.
			ProjectManagement.Deactivated += ( sender, eventArgs ) => this.documents.Clear();

			// Keeps the cache in step with the project: removed document files drop their Document
			// entry before the list is rebuilt, so a re-added file gets a fresh wrapper.
			this.ProjectData.DocumentFiles.AddCollectionChangedHandler((sender, eventArgs) =>
			{
				// Remove the associated document, if document file was removed.
				var oldItems = eventArgs.OldItems;
				if (oldItems != null)
				{
					foreach (var documentFile in oldItems.OfType<DocumentFile>())
					{
						documents.Remove(documentFile);
					}
				}

				Refresh();
			});

			// Setting GroupBy last runs Refresh with ProjectData already imported; doing it
			// earlier would enumerate project files before the collection-changed handler exists.
			GroupBy = type;
		}

		#region Member fields

		private static readonly char[] WordSeparators = new[] { ' ' };

		#endregion Member fields
	}
}
