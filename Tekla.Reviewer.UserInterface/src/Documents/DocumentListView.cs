using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.ProjectWorkspace;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Documents;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.Documents
{
  /// <summary>
  /// Represent a control that displays a list of documents.
  /// </summary>
  [TemplatePart(Name = ElementNameListView, Type = typeof(ListView))]
  [Export]
  internal class DocumentListView : Control
  {
    /// <summary>
    /// The name of the list view element on the control template.
    /// </summary>
    private const string ElementNameListView = "PART_ListView";

    #region Data

    /// <summary>
    /// The index of the last clicked item in the items.
    /// </summary>
    private int lastClickIndex = -1;

    /// <summary>
    /// Indicates if changes are tracked.
    /// </summary>
    private bool trackChanges = true;

    /// <summary>
    /// Gets or sets the document indicators.
    /// </summary>
    /// <value>
    /// The document indicators.
    /// </value>
    [Import(typeof(IDocumentIndicators))]
    public IDocumentIndicators DocumentIndicators
    {
      private get;
      set;
    }

    /// <summary>
    /// Gets or sets the document list.
    /// </summary>
    /// <value>
    /// The document list.
    /// </value>
    [Import(typeof(DocumentList))]
    public DocumentList DocumentList
    {
      private get;
      set;
    }

    /// <summary>
    /// Gets or sets the project data.
    /// </summary>
    /// <value>
    /// The project data.
    /// </value>
    [Import(typeof(IProjectData))]
    public IProjectData ProjectData
    {
      private get;
      set;
    }

    /// <summary>
    /// Gets or sets the workspace.
    /// </summary>
    /// <value>
    /// The workspace.
    /// </value>
    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace
    {
      private get;
      set;
    }

    /// <summary>
    /// Gets or sets the right panel.
    /// </summary>
    /// <value>
    /// The right panel.
    /// </value>
    [Import(typeof(RightPanel))]
    internal RightPanel RightPanel
    {
      get;
      set;
    }
    #endregion

    /// <summary>
    /// Static constructor that overrides the default style key property.
    /// </summary>
    static DocumentListView()
    {
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(DocumentListView),
        new FrameworkPropertyMetadata(typeof(DocumentListView)));
    }

    #region Overriden Methods

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application
    /// code or internal processes (such as a rebuilding layout pass) call
    /// System.Windows.Controls.Control.ApplyTemplate().
    /// In simplest terms, this means the method is called just before a UI element
    /// displays in an application.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      var listView = Template.FindName(ElementNameListView, this) as ListView;

      if (listView is not null)
      {
        listView.MouseLeftButtonUp += (s, e) =>
        {
          SelectDocument(e, listView);
        };

        listView.KeyUp += (s, e) =>
        {
          // Only arrow keys move the selection; other keys leave it alone.
          if (e.Key == Key.Up || e.Key == Key.Down)
          {
            SelectDocument(e, listView);
          }
        };

        listView.MouseRightButtonUp += (s, e) =>
        {
          var listViewItem = e.OriginalSource.FindParent<ListViewItem>();

          var document = listViewItem.GetDataContext() as Document;

          var documentGroup = listViewItem.GetDataContext() as DocumentGroup;

          // Snapshot of the documents already selected, used to decide whether the right-clicked
          // item must first become the selection.
          var documents = new HashSet<Document>(DocumentList.Documents.Where(i => i.IsSelected));

          // A right-click on an item that is already fully selected keeps the current
          // multi-selection, so the popup covers all of it; otherwise the click selects the item
          // first, following the current modifier keys.
          if ((document is not null && !documents.Contains(document)) || (documentGroup is not null && documentGroup.Documents.Any(p => !documents.Contains(p))))
          {
            SelectDocument(e, listView);

            // After selection the selected documents need to be recalculated.
            documents = new HashSet<Document>(DocumentList.Documents.Where(i => i.IsSelected));
          }

          // The clicked document or group is added even if the selection step left it unselected,
          // for example after a Control toggle, so the popup always includes what was clicked.
          if (document is not null)
          {
            documents.Add(document);
          }
          else if (documentGroup is not null)
          {
            documents.UnionWith(documentGroup.Documents);
          }

          // A click outside any item finds no data context, so the set can stay empty and no popup
          // is shown.
          if (documents.Count > 0)
          {
            PropertiesPopup.ShowPopup(listViewItem, documents);
          }
        };

        listView.MouseMove += (s, e) =>
        {
          // Highlighting here raises DocumentIndicators.Changed; switching tracking off keeps that
          // handler from echoing the change back into the list and the workspace. The finally
          // block restores tracking even if highlighting throws.
          trackChanges = false;

          try
          {
            var document = e.OriginalSource.FindParentDataContext<ListViewItem, Document>();

            var documentGroup = e.OriginalSource.FindParentDataContext<ListViewItem, DocumentGroup>();

            if (document is not null)
            {
              ReplaceHighlighted(new[] { document.File });
            }
            else if (documentGroup is not null)
            {
              ReplaceHighlighted(documentGroup.Documents.Select(i => i.File));
            }
            else
            {
              UnhighlightAll();
            }
          }
          finally
          {
            trackChanges = true;
          }
        };

        listView.MouseLeave += (s, e) =>
        {
          trackChanges = false;

          try
          {
            UnhighlightAll();
          }
          finally
          {
            trackChanges = true;
          }
        };

        // Changes that start outside this list, such as selection in the 3D view, are mirrored
        // here. Changes this control makes itself are filtered out by trackChanges.
        DocumentIndicators.Changed += (s, e) =>
        {
          if (trackChanges)
          {
            UpdateDocuments();

            UpdateDocumentsObjects(e);
          }
        };

        // Initial sync, so the list reflects indicator state that existed before the template was
        // applied.
        UpdateDocuments();
      }
    }

    /// <summary>
    /// Selects the document.
    /// </summary>
    /// <param name="inputEventArgs">The input event args.</param>
    /// <param name="listView">The list view.</param>
    private void SelectDocument(InputEventArgs inputEventArgs, ListView listView)
    {
      var listViewItem = inputEventArgs.OriginalSource.FindParent<ListViewItem>();

      var document = listViewItem.GetDataContext() as Document;

      var documentGroup = listViewItem.GetDataContext() as DocumentGroup;

      // -1 when the event did not come from an item, which turns off Shift range selection and
      // clears the range anchor on plain or Control clicks.
      var index = listViewItem != null ? listView.ItemContainerGenerator.IndexFromContainer(listViewItem) : -1;

      var documentFiles = new List<DocumentFile>();

      // used when multiple selecting by by clicking holding shift key
      switch (Keyboard.Modifiers)
      {
        // Alt and other modifier combinations fall through both switches and change nothing.
        case ModifierKeys.None:
        case ModifierKeys.Control:
          if (document is not null)
          {
            documentFiles.Add(document.File);
          }
          else if (documentGroup is not null)
          {
            documentFiles.AddRange(documentGroup.Documents.Select(i => i.File));
          }

          break;

        case ModifierKeys.Shift:
        case ModifierKeys.Control | ModifierKeys.Shift:
          // The anchor is checked against the current item count because items may have been
          // removed since the last click. For example, an anchor of 2 and a click on 5 covers
          // items 2 to 5 inclusive, in either order.
          if (-1 < index && -1 < lastClickIndex && lastClickIndex < listView.Items.Count)
          {
            var minIndex = Math.Min(index, lastClickIndex);
            var maxIndex = Math.Max(index, lastClickIndex);
            for (int i = minIndex; i <= maxIndex; i++)
            {
              var itemDocument = listView.Items[i] as Document;
              var itemDocumentGroup = listView.Items[i] as DocumentGroup;

              if (itemDocument is not null)
              {
                documentFiles.Add(itemDocument.File);
              }
              else if (itemDocumentGroup is not null)
              {
                documentFiles.AddRange(itemDocumentGroup.Documents.Select(doc => doc.File));
              }
            }
          }
          break;
      }

      trackChanges = false;

      try
      {
        switch (Keyboard.Modifiers)
        {
          case ModifierKeys.None:
            ReplaceSelected(documentFiles);
            // Only plain and Control clicks move the range anchor, so repeated Shift clicks extend
            // from the same start point.
            lastClickIndex = index;
            break;
          case ModifierKeys.Shift:
            // Always changes
            ReplaceSelected(documentFiles);
            break;
          case ModifierKeys.Control:
            ToggleSelected(documentFiles);
            lastClickIndex = index;
            break;
          case ModifierKeys.Control | ModifierKeys.Shift:
            AddSelected(documentFiles);
            break;
        }
      }
      finally
      {
        trackChanges = true;
      }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.UIElement.PreviewDragOver" /> event before the <see cref="E:System.Windows.UIElement.DragOver" /> event occurs.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnPreviewDragOver(DragEventArgs e)
    {
      // Copy is offered only when the main window accepts drops; otherwise the event is left
      // unhandled.
      if (DataObjectHelper.IsDroppedDataSupported(e.Data) && Application.Current.MainWindow.AllowDrop)
      {
        e.Effects = DragDropEffects.Copy;
        e.Handled = true;
      }
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.UIElement.PreviewDrop" /> event before the <see cref="E:System.Windows.UIElement.Drop" /> event occurs.
    /// </summary>
    /// <param name="e">Event data for the event.</param>
    protected override void OnPreviewDrop(DragEventArgs e)
    {
      if (DataObjectHelper.IsDroppedDataSupported(e.Data) && Application.Current.MainWindow.AllowDrop)
      {
        var streams = DataObjectHelper.GetMemoryStreams(e.Data);

        // The drop is accepted only if every stream carries a name. Otherwise nothing is added,
        // yet the event is still marked handled.
        if (streams.All(t => !string.IsNullOrEmpty(t.Item2)))
        {
          var addedStreams = new List<string>();

          foreach (var tuple in streams)
          {
            // Duplicates are detected by file name only, so two dropped files with the same name
            // in different folders add only the first.
            if (!addedStreams.Contains(Path.GetFileName(tuple.Item2)))
            {
              addedStreams.Add(Path.GetFileName(tuple.Item2));
              DocumentList.Add(tuple.Item2, tuple.Item1);
            }
          }
        }
      }

      e.Handled = true;
    }
    #endregion Overriden Methods

    /// <summary>
    /// Adds the selected.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    private void AddSelected(IEnumerable<DocumentFile> documentFiles)
    {
      foreach (var document in documentFiles.Select(documentFile => DocumentList[documentFile]))
      {
        document.IsSelected = true;
      }

      UpdateDocumentGroups();

      Workspace.Objects.Select(GetReferenceObjects(documentFiles));
    }

    /// <summary>
    /// Toggles the selected.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    private void ToggleSelected(IEnumerable<DocumentFile> documentFiles)
    {
      foreach (var document in documentFiles.Select(documentFile => DocumentList[documentFile]))
      {
        document.IsSelected = !document.IsSelected;
      }

      UpdateDocumentGroups();

      ReplaceSelectedOnWorkspace(DocumentList.Documents
        .Where(item => item.IsSelected)
        .Select(items => items.File));
    }

    /// <summary>
    /// Replaces the selected.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    private void ReplaceSelected(IEnumerable<DocumentFile> documentFiles)
    {
      // Currently selected files XOR the new files gives exactly those whose state must flip. For
      // example, selected {A,B} and new {B,C} gives {A,C}: A is turned off and C is turned on.
      var selectedDocuments = DocumentList.Documents.Where(item => item.IsSelected).Select(item => item.File).ToHashSet();

      // Side effect: Excludes or includes selected document files.
      selectedDocuments.SymmetricExceptWith(documentFiles);

      foreach (var document in selectedDocuments.Select(documentFile => DocumentList[documentFile]))
      {
        document.IsSelected = !document.IsSelected;
      }

      UpdateDocumentGroups();

      // The workspace gets the new set directly, not the flipped difference.
      ReplaceSelectedOnWorkspace(documentFiles);
    }

    /// <summary>
    /// Replaces the selected on workspace.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    private void ReplaceSelectedOnWorkspace(IEnumerable<DocumentFile> documentFiles)
    {
      // With an empty input the workspace selection is cleared. When the files link to no visible
      // objects, the workspace selection is left as it was.
      if (documentFiles.Any())
      {
        var objects = GetReferenceObjects(documentFiles);

        if (objects.Any())
        {
          Workspace.Objects.ReplaceSelected(objects);
          return;
        }
      }
      else
      {
        Workspace.Objects.UnselectAll();
      }
    }

    /// <summary>
    /// Replaces the highlighted documents.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    private void ReplaceHighlighted(IEnumerable<DocumentFile> documentFiles)
    {
      // Every flag is cleared first so that only the hovered document, or the members of the
      // hovered group, stay highlighted.
      foreach (var document in DocumentList.Documents)
      {
        document.IsHighlighted = false;
      }

      foreach (var document in documentFiles.Select(documentFile => DocumentList[documentFile]))
      {
        document.IsHighlighted = true;
      }

      UpdateDocumentGroups();

      Workspace.Objects.ReplaceHighlighted(GetReferenceObjects(documentFiles));
    }

    /// <summary>
    /// Unhighlights all documents.
    /// </summary>
    private void UnhighlightAll()
    {
      foreach (var document in DocumentList.Documents)
      {
        document.IsHighlighted = false;
      }

      UpdateDocumentGroups();

      Workspace.Objects.UnhighlightAll();
    }

    /// <summary>
    /// Gets the reference objects for the given document files.
    /// </summary>
    /// <param name="documentFiles">The document files.</param>
    /// <returns>The reference objects.</returns>
    private IEnumerable<Tekla.ModelSharingFoundation.Data.ReferenceObject> GetReferenceObjects(IEnumerable<DocumentFile> documentFiles)
    {
      var objects = new HashSet<Tekla.ModelSharingFoundation.Data.ReferenceObject>();

      // Files hidden by their indicators contribute no objects, so hidden documents never select
      // or highlight anything in the 3D view. The HashSet removes duplicates among objects shared
      // by several files.
      foreach (var documentFile in documentFiles.Where(documentFile => !DocumentIndicators.IsHidden(documentFile)))
      {
        objects.UnionWith(ProjectData.GetLinkedReferenceObjects(documentFile));
      }

      return objects;
    }

    /// <summary>
    /// Updates the documents.
    /// </summary>
    private void UpdateDocuments()
    {
      foreach (var document in DocumentList.Documents)
      {
        // Documents without an indicator keep their current flags. Selection and highlight are
        // copied only for visible documents, so hidden ones keep their last state.
        if (DocumentIndicators.HasIndicator(document.File))
        {
          document.IsVisible = !DocumentIndicators.IsHidden(document.File);

          if (document.IsVisible)
          {
            document.IsSelected = DocumentIndicators.IsSelected(document.File);
            document.IsHighlighted = DocumentIndicators.IsHighlighted(document.File);
          }
        }
      }

      // Group flags are derived from their members and must be recomputed after any member change.
      UpdateDocumentGroups();
    }

    /// <summary>
    /// Updates the documents objects.
    /// </summary>
    /// <param name="args">The args.</param>
    private void UpdateDocumentsObjects(EventArgs args)
    {
      if (args is VisualStateChangedEventArgs<IMarkup> visualStateEvent)
      {
        Workspace.Objects.Select(GetReferenceObjects(DocumentIndicators.GetPrimitives(visualStateEvent.Selected)));
        Workspace.Objects.Highlight(GetReferenceObjects(DocumentIndicators.GetPrimitives(visualStateEvent.Highlighted)));
        Workspace.Objects.Unhighlight(GetReferenceObjects(DocumentIndicators.GetPrimitives(visualStateEvent.Unhighlighted)));
      }
    }

    /// <summary>
    /// Updates the document groups.
    /// </summary>
    private void UpdateDocumentGroups()
    {
      foreach (var documentGroup in DocumentList.DocumentGroups)
      {
        // Tri-state result: null means only some members are visible.
        documentGroup.IsVisible = AreVisible(documentGroup.Documents);

        // A group counts as selected only when every member is selected, but as highlighted when
        // any member is highlighted.
        documentGroup.IsSelected = documentGroup.Documents.All(i => i.IsSelected);
        documentGroup.IsHighlighted = documentGroup.Documents.Any(i => i.IsHighlighted);
      }
    }

    /// <summary>
    /// Returns true when all items are visible.
    /// Return false when items all are hidden.
    /// Return null when items are partly visible.
    /// </summary>
    /// <param name="documents">The documents.</param>
    /// <returns>An indication of the visibility for the given group documents.</returns>
    private static bool? AreVisible(IEnumerable<Document> documents)
    {
      // An empty group yields true, because All is true on an empty sequence.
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
    /// Activates the document item.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>True when the given item is accepted.</returns>
    public bool ActivateDocumentItem(object item)
    {
      if (item is DocumentGroup)
      {
        var groupItem = item as DocumentGroup;

        // A group item expands or collapses instead of opening.
        DocumentList.ToggleIsExpanded(groupItem);

        return true;
      }

      if (item is Document)
      {
        RightPanel.OpenItem(item);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Handles the double click event on list item.
    /// </summary>
    /// <param name="item">The item that was clicked.</param>
    [CommandHandler("ActivateDocumentListViewItem", typeof(object))]
    public void ActivateDocumentListViewItem(object item)
    {
      // The command parameter is the clicked container; anything else is ignored.
      if (item is not ListViewItem listViewItem)
      {
        return;
      }

      var itemValue = listViewItem.Content;

      if (itemValue == null)
      {
        return;
      }

      _ = ActivateDocumentItem(itemValue);
    }
  }
}
