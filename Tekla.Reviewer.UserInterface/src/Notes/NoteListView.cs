/*
 * A WPF control that shows the project's notes in a templated list and keeps their selected,
 * highlighted and visible state in step with the 3D workspace and with the note indicators. Mouse
 * and arrow-key events on the list lead to SelectNote or the hover handlers. These set flags on
 * NoteItem entries, recompute the NoteGroup flags from their notes, and then send the notes'
 * linked reference objects to Workspace.Objects. The shared trackChanges flag is cleared while
 * such updates run, so NoteIndicators.Changed events that arrive meanwhile are ignored; at other
 * times indicator changes are copied back into the list. The control also imports dropped BCF
 * files, activates list entries, and opens snapshot bitmaps as temporary PNG files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Bcf;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.ProjectWorkspace;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;
using static Tekla.WPF.Extensions;
using Tekla.WPF.Shell;

namespace Tekla.Reviewer.UserInterface.Notes
{
  /// <summary>
  /// Exported for MEF composition, which sets the imports below; NoteIndicators must be set before
  /// OnApplyTemplate runs, because that method subscribes to its Changed event.
  /// </summary>
  [Export(typeof(NoteListView))]
  internal class NoteListView : Control
  {
    [Import(typeof(INoteIndicators))]
    public INoteIndicators NoteIndicators { private get; set; }

    [Import(typeof(NoteList))]
    public NoteList NoteList { private get; set; }

    [Import(typeof(NotePackaging))]
    public NotePackaging NotePackaging { private get; set; }

    [Import(typeof(IImporting))]
    public IImporting Importer { get; set; }

    [Import(typeof(IProjects))]
    public IProjects Projects { private get; set; }

    [Import(typeof(IProjectData))]
    public IProjectData ProjectData { private get; set; }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { private get; set; }

    [Import(typeof(RightPanel))]
    internal RightPanel RightPanel { get; set; }

    static NoteListView()
    {
      // Makes WPF look up the default style keyed by this type, whose template supplies the
      // PART_ListView used below.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(NoteListView), new FrameworkPropertyMetadata(typeof(NoteListView)));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // If the template has no ListView with this name, no handlers are attached, and that
      // includes the NoteIndicators subscription.
      ListView listView = (Template.FindName("PART_ListView", this) as ListView);
      if (listView != null)
      {
        listView.MouseLeftButtonUp += (s, e) => SelectNote(e, listView);
        // Only Up and Down reselect, on key release, using the row the key event came from.
        listView.KeyUp += (s, e) => { if ((e.Key == Key.Up) || (e.Key == Key.Down)) { SelectNote(e, listView); } };
        listView.MouseRightButtonUp += (s, e) =>
        {
          ListViewItem item = e.OriginalSource.FindParent<ListViewItem>();
          NoteItem itemObject = item.GetDataContext() as NoteItem;
          NoteGroup groupObject = item.GetDataContext() as NoteGroup;

          // Snapshot of the notes already selected before the right-click changes anything.
          var selectedNotes = new HashSet<NoteItem>(NoteList.Notes.Where(i => i.IsSelected));

          CommentItem commentItem = item.GetDataContext() as CommentItem;
          if (commentItem != null)
          {
            // A comment row stands for its parent note.
            itemObject = NoteList[commentItem.Note.Identifier];
          }

          // A right-click on an entry outside the current selection first selects it as a left
          // click would, with the current modifiers, and then reads the selection again. A
          // right-click inside the selection keeps it, so the popup acts on every selected note.
          if ((itemObject != null && !selectedNotes.Contains(itemObject)) || (groupObject != null && groupObject.Notes.Any(p => !selectedNotes.Contains(p))))
          {
            SelectNote(e, listView);
            selectedNotes = new HashSet<NoteItem>(NoteList.Notes.Where(i => i.IsSelected));
          }

          // The clicked entry is added even if the selection step left it unselected, for example
          // after a Ctrl toggle turned it off.
          if (itemObject != null) { selectedNotes.Add(itemObject); }
          else if (groupObject != null) { selectedNotes.UnionWith(groupObject.Notes); }

          // With nothing selected and no note or group under the cursor, no popup is shown.
          if (selectedNotes.Count > 0)
          {
            PropertiesPopup.ShowPopup(item, selectedNotes);
          }
        };
        listView.MouseMove += (s, e) =>
          {
            // Hover highlighting writes the same state that indicator events report, so tracking
            // is off until the finally block turns it back on, even if an exception is thrown.
            trackChanges = false;
            try
            {
              NoteItem item = e.OriginalSource.FindParentDataContext<ListViewItem, NoteItem>();
              NoteGroup group = e.OriginalSource.FindParentDataContext<ListViewItem, NoteGroup>();

              CommentItem commentItem = e.OriginalSource.FindParentDataContext<ListViewItem, CommentItem>();
              if (commentItem != null)
              {
                item = NoteList[commentItem.Note.Identifier];
              }

              Tekla.Reviewer.Primitives.Note note = item != null ? ProjectData.Notes[item.Identifier] : null;
              if (note != null)
              {
                ReplaceHighlighted(new[] { note });
              }
              else if (group != null)
              {
                // Hovering a group header highlights every note in the group.
                ReplaceHighlighted(group.Notes.Select(n => ProjectData.Notes[n.Identifier]));
              }
              else
              {
                // The pointer is over no note, comment or group row, so all highlights are
                // cleared.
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

        NoteIndicators.Changed += (s, e) =>
          {
            if (trackChanges)
            {
              // Item flags are taken from the indicators first, then the workspace objects follow
              // the sets carried by the event.
              UpdateNotes();
              UpdateNotesObjects(e);
            }
          };
      }
    }

    private void SelectNote(InputEventArgs inputEventArgs, ListView listView)
    {
      ListViewItem item = inputEventArgs.OriginalSource.FindParent<ListViewItem>();
      NoteItem itemObject = item.GetDataContext() as NoteItem;
      NoteGroup groupObject = item.GetDataContext() as NoteGroup;
      CommentItem commentItem = item.GetDataContext() as CommentItem;

      var selectedNotes = new List<Note>();
      // -1 marks that there is no usable row index; the Shift range logic needs this.
      int itemIndex = -1;

      if (commentItem != null)
      {
        itemObject = NoteList[commentItem.Note.Identifier];
        // For a comment row, the index is that of the parent note's container, or -1 when no
        // container has been generated for it.
        System.Windows.DependencyObject dO = listView.ItemContainerGenerator.ContainerFromItem(itemObject);
        itemIndex = dO != null ? listView.ItemContainerGenerator.IndexFromContainer(dO) : -1;
      }
      else
      {
        itemIndex = item != null ? listView.ItemContainerGenerator.IndexFromContainer(item) : -1;
      }

      // None and Ctrl take just the clicked entry. Shift variants take every row from the anchor
      // to the clicked row inclusive; for example, anchor 2 and click 5 give rows 2 to 5, and
      // groups in the range add all their notes. If either index is -1, or the anchor is past the
      // item count, the list stays empty.
      switch (Keyboard.Modifiers)
      {
        case ModifierKeys.Control:
        case ModifierKeys.None:
          if (itemObject != null)
          {
            selectedNotes.Add(ProjectData.Notes[itemObject.Identifier]);
          }
          else if (groupObject != null)
          {
            selectedNotes.AddRange(groupObject.Notes.Select(i => ProjectData.Notes[i.Identifier]));
          }
          break;

        case ModifierKeys.Control | ModifierKeys.Shift:
        case ModifierKeys.Shift:
          if ((-1 < itemIndex) && (-1 < lastClickIndex) && lastClickIndex < listView.Items.Count)
          {
            int minIndex = Math.Min(itemIndex, lastClickIndex);
            int maxIndex = Math.Max(itemIndex, lastClickIndex);
            for (int index = minIndex; index <= maxIndex; ++index)
            {
              NoteItem firstItemObject = listView.Items[index] as NoteItem;
              NoteGroup firstGroupObject = listView.Items[index] as NoteGroup;
              if (firstItemObject != null)
              {
                selectedNotes.Add(ProjectData.Notes[firstItemObject.Identifier]);
              }
              else if (firstGroupObject != null)
              {
                selectedNotes.AddRange(firstGroupObject.Notes.Select(i => ProjectData.Notes[i.Identifier]));
              }
            }
          }
          break;
      }

      trackChanges = false;
      try
      {
        // Plain and Ctrl clicks move the anchor; Shift clicks keep it, so later Shift clicks still
        // extend from the same row. An empty list passed to ReplaceSelected clears the selection.
        // Other modifier combinations, such as Alt, change nothing.
        switch (Keyboard.Modifiers)
        {
          case ModifierKeys.None:
            ReplaceSelected(selectedNotes);
            lastClickIndex = itemIndex;
            break;
          case ModifierKeys.Shift:
            ReplaceSelected(selectedNotes);
            break;
          case ModifierKeys.Control:
            ToggleSelected(selectedNotes);
            lastClickIndex = itemIndex;
            break;
          case ModifierKeys.Control | ModifierKeys.Shift:
            AddSelected(selectedNotes);
            break;
        }
      }
      finally
      {
        trackChanges = true;
      }
    }

    protected override void OnPreviewDragOver(DragEventArgs e)
    {
      // The Copy effect is offered only when the main window allows dropping and every dropped
      // stream is a valid BCF file; otherwise the event is left unhandled.
      if (e.Data.IsDroppedDataSupported() && Application.Current.MainWindow.AllowDrop)
      {
        IEnumerable<Tuple<Stream, string>> memoryStreams = e.Data.GetMemoryStreams();

        if (memoryStreams.All(t => BcfFile.IsValid(t.Item1)))
        {
          e.Effects = DragDropEffects.Copy;
          e.Handled = true;
        }
      }
    }

    protected override void OnPreviewDrop(DragEventArgs e)
    {
      if (e.Data.IsDroppedDataSupported())
      {
        IEnumerable<Tuple<Stream, string>> memoryStreams = e.Data.GetMemoryStreams();

        if (memoryStreams.All(t => BcfFile.IsValid(t.Item1)))
        {
          List<string> files = new List<string>();

          foreach (Tuple<Stream, string> memoryStreamTuple in memoryStreams)
          {
            // File names are compared without their folders, so a second file with the same name
            // from another folder is skipped.
            if (!files.Contains(Path.GetFileName(memoryStreamTuple.Item2)))
            {
              files.Add(Path.GetFileName(memoryStreamTuple.Item2));
              NotePackaging.TryImport(memoryStreamTuple.Item1, memoryStreamTuple.Item2, Projects.ActiveProject);
            }
          }
        }
      }
      // The drop is always marked handled, even when it is rejected, so child elements do not get
      // it.
      e.Handled = true;
    }

    private void AddSelected(IEnumerable<Note> notes)
    {
      foreach (NoteItem item in notes.Select(note => NoteList[note.Identifier]))
      {
        item.IsSelected = true;
      }

      UpdateNoteGroups();

      // Only the objects of the newly added notes are passed to Workspace.Objects.Select.
      Workspace.Objects.Select(GetReferenceObjects(notes));
    }

    private void ToggleSelected(IEnumerable<Note> notes)
    {
      foreach (NoteItem item in notes.Select(note => NoteList[note.Identifier]))
      {
        item.IsSelected = !item.IsSelected;
      }

      UpdateNoteGroups();

      // The workspace selection is rebuilt from all notes selected after the toggle.
      ReplaceSelectedOnWorkspace(NoteList.Notes.Where(item => item.IsSelected).Select(i => ProjectData.Notes[i.Identifier]));
    }

    private void ReplaceSelected(IEnumerable<Note> notes)
    {
      // The symmetric difference holds exactly the flags that must flip. Example: selected {A,B},
      // new {B,C} gives {A,C}, so A is cleared, C is set and B is left alone.
      var selectedNotes = NoteList.Notes.Where(item => item.IsSelected).Select(i => ProjectData.Notes[i.Identifier]).ToHashSet();
      selectedNotes.SymmetricExceptWith(notes);
      foreach (NoteItem item in selectedNotes.Select(note => NoteList[note.Identifier]))
      {
        item.IsSelected = !item.IsSelected;
      }

      UpdateNoteGroups();

      ReplaceSelectedOnWorkspace(notes);
    }

    private void ReplaceSelectedOnWorkspace(IEnumerable<Note> notes)
    {
      // If notes were given but none of them has a visible linked object, the workspace selection
      // is left as it was, not cleared.
      if (notes.Any())
      {
        IEnumerable<ReferenceObject> referenceObjects = GetReferenceObjects(notes);

        if (referenceObjects.Any())
        {
          Workspace.Objects.ReplaceSelected(referenceObjects);
        }
      }
      else
      {
        Workspace.Objects.UnselectAll();
      }
    }

    private void ReplaceHighlighted(IEnumerable<Note> notes)
    {
      // All highlights are cleared first, so only the given notes stay highlighted.
      foreach (NoteItem item in NoteList.Notes)
      {
        item.IsHighlighted = false;
      }

      foreach (NoteItem item in notes.Select(note => NoteList[note.Identifier]))
      {
        item.IsHighlighted = true;
      }

      UpdateNoteGroups();

      Workspace.Objects.ReplaceHighlighted(GetReferenceObjects(notes));
    }

    private void UnhighlightAll()
    {
      foreach (NoteItem item in NoteList.Notes)
      {
        item.IsHighlighted = false;
      }

      UpdateNoteGroups();

      Workspace.Objects.UnhighlightAll();
    }

    private IEnumerable<ReferenceObject> GetReferenceObjects(IEnumerable<Note> notes)
    {
      HashSet<ReferenceObject> referenceObjects = new HashSet<ReferenceObject>();
      // Notes hidden by their indicator add nothing; the set drops objects that several notes
      // share.
      foreach (Note note in notes.Where(note => !NoteIndicators.IsHidden(note)))
      {
        referenceObjects.UnionWith(ProjectData.GetLinkedReferenceObjects(note));
      }
      return referenceObjects;
    }

    private void UpdateNotes()
    {
      foreach (NoteItem item in NoteList.Notes)
      {
        Note note = ProjectData.Notes[item.Identifier];
        // Notes without an indicator keep their current flags. Hidden notes keep their previous
        // selected and highlighted values and only become invisible.
        if (NoteIndicators.HasIndicator(note))
        {
          item.IsVisible = !NoteIndicators.IsHidden(note);
          if (item.IsVisible)
          {
            item.IsSelected = NoteIndicators.IsSelected(note);
            item.IsHighlighted = NoteIndicators.IsHighlighted(note);
          }
        }
      }

      UpdateNoteGroups();
    }

    private void UpdateNotesObjects(EventArgs args)
    {
      // Other event argument types leave the workspace untouched.
      VisualStateChangedEventArgs<IMarkup> visualStateChangedArgs = args as VisualStateChangedEventArgs<IMarkup>;
      if (visualStateChangedArgs != null)
      {
        Workspace.Objects.Select(GetReferenceObjects(NoteIndicators.GetPrimitives(visualStateChangedArgs.Selected)));
        Workspace.Objects.Highlight(GetReferenceObjects(NoteIndicators.GetPrimitives(visualStateChangedArgs.Highlighted)));
        Workspace.Objects.Unhighlight(GetReferenceObjects(NoteIndicators.GetPrimitives(visualStateChangedArgs.Unhighlighted)));
      }
    }

    private void UpdateNoteGroups()
    {
      foreach (NoteGroup group in NoteList.NoteGroups)
      {
        // A group is selected only if all its notes are, and highlighted if any one is. An empty
        // group counts as visible and selected.
        group.IsVisible = AreVisible(group.Notes);
        group.IsSelected = group.Notes.All(i => i.IsSelected);
        group.IsHighlighted = group.Notes.Any(i => i.IsHighlighted);
      }
    }

    /// <summary>
    /// Returns true if all notes are visible, null if only some are, and false if none are; an
    /// empty sequence gives true.
    /// </summary>
    private static bool? AreVisible(IEnumerable<NoteItem> notes)
    {
      if (notes.All(i => i.IsVisible))
      {
        return true;
      }

      if (notes.Any(i => i.IsVisible))
      {
        return null;
      }

      return false;
    }

    /// <summary>
    /// Returns false when the object is not a note, comment or group, so the caller knows it was
    /// not handled.
    /// </summary>
    public bool ActivateNoteItem(object item)
    {
      if (item is NoteItem)
      {
        NoteItem activeItem = item as NoteItem;
        RightPanel.OpenItem(ProjectData.Notes[activeItem.Identifier]);
        return true;
      }

      if (item is CommentItem)
      {
        CommentItem commentItem = item as CommentItem;
        // The comment's parent note is looked up from the comment itself and opened in the right
        // panel.
        Note parentNote = ProjectData.GetParentNote(commentItem.Comment);
        RightPanel.OpenItem(parentNote);
        return true;
      }

      if (item is NoteGroup)
      {
        NoteGroup container = item as NoteGroup;
        NoteList.ToggleGroupExpandedState(container);
        return true;
      }

      return false;
    }

    [CommandHandler("ActivateNoteListViewItem", typeof(object))]
    public void ActivateNoteListViewItem(object item)
    {
      // Commands whose parameter is not a list row, or whose row has no content, are ignored.
      var lvitem = item as ListViewItem;
      if (lvitem == null)
      {
        return;
      }

      object content = lvitem.Content;
      if (content == null)
      {
        return;
      }

      ActivateNoteItem(content);
    }

    [CommandHandler("OpenSnapshot", typeof(Bitmap))]
    public static void Open(Bitmap bitmap)
    {
      string tempFolderPath = Path.Combine(Path.GetTempPath(), "TeklaBIMsight");
      if (!Directory.Exists(tempFolderPath))
      {
        Directory.CreateDirectory(tempFolderPath);
      }

      // A new GUID name makes every snapshot a separate file, so earlier ones are never
      // overwritten.
      string filename = Guid.NewGuid().ToString() + ".png";
      string path = Path.Combine(tempFolderPath, filename);
      FileStream stream = new FileStream(path, FileMode.Create);
      bitmap.Save(stream, ImageFormat.Png);
      stream.Close();

      // Opens the PNG with the shell's "open" verb, so the system's default image viewer shows it.
      Tekla.WPF.Shell.Shell.Execute(path, "open");
    }

    /// <summary>
    /// Anchor row for Shift range selection; -1 means there is no anchor.
    /// </summary>
    private int lastClickIndex = -1;
    /// <summary>
    /// False while this control is changing selection or highlight state itself, so
    /// NoteIndicators.Changed is not fed back into the list.
    /// </summary>
    private bool trackChanges = true;
  }
}
