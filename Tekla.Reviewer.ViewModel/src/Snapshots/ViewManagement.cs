/*
 * Keeps the current user's strip of saved views and view groups for the active project, and
 * applies a saved view to the 3D workspace or captures the workspace into one. The root order is a
 * ViewGroups link list from the project identifier. Each group's contents is a Views link list
 * from the group identifier. Only links owned by the signed-in principal are read. Items and
 * Groups are deferred enumerables that are rebuilt on each Refresh, so every command edits links
 * first and refreshes afterwards. Wrapper items are cached per View and ViewGroup, and a
 * DispatcherTimer drives the slide show through a queue built from the open group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.ModelView;
using Tekla.Reviewer.ViewModel.Projects;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.KeyboardShortcuts;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF;
using Tekla.WPF.Commands;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
  /// <summary>
  /// Exported both as IResetToDefault and as ViewManagement, so it can be imported under either
  /// contract.
  /// </summary>
  [Export(typeof(IResetToDefault))]
  [Export(typeof(ViewManagement))]
  public class ViewManagement : BindingSource, IResetToDefault, IPartImportsSatisfiedNotification
  {
    /// <summary>
    /// Backed by the GetItems iterator, which checks ActiveGroup each time it is enumerated. It
    /// shows the open group's snapshots, or the root list when no group is open, and only changes
    /// after Items.Refresh.
    /// </summary>
    public CollectionBindingSource<ViewStripItem> Items
    { get; private set; }

    /// <summary>
    /// Backed by GetViewGroupItems(), which always yields the album placeholder first and then the
    /// root-level groups in root order.
    /// </summary>
    public CollectionBindingSource<ViewStripGroupItem> Groups
    { get; private set; }

    public ViewStripGroupItem ActiveGroup
    {
      get { return this.activeGroup; }
      set
      {
        // Choosing the album placeholder maps to null, and null means the root level is shown
        // rather than a group.
        ViewStripGroupItem newValue = value == this.albumGroup ? null : value;

        if (this.activeGroup != newValue)
        {
          // The slide show queue was built from the previous group, so it is stopped before the
          // group changes.
          this.StopSlideShow();

          this.activeGroup = newValue;
          this.RaisePropertyChanged("ActiveGroup");

          // Re-enumerates GetItems so the strip switches between the group contents and the root
          // list.
          this.Items.Refresh();
        }
      }
    }

    /// <summary>
    /// Raised by CreateView with the new item, which is null when the refreshed Items does not
    /// contain it.
    /// </summary>
    public event EventHandler<EventArgs<ViewStripItem>> ScrollIntoView;
    /// <summary>
    /// Raised with the shown item on each slide and snapshot step, and with null arguments when the
    /// workspace reports a history change.
    /// </summary>
    public event EventHandler<EventArgs<ViewStripItem>> ViewStripItemActivated;

    [Import(typeof(IProjectData))]
    public IProjectData ProjectData
    { private get; set; }

    [Import(typeof(ITeklaPrincipal))]
    public ITeklaPrincipal Principal
    { private get; set; }

    [Import(typeof(IDocumentIndicators))]
    public IDocumentIndicators DocumentIndicators
    { private get; set; }

    [Import(typeof(INoteIndicators))]
    public INoteIndicators NoteIndicators
    { private get; set; }

    [Import(typeof(IIssueIndicators))]
    public IIssueIndicators IssueIndicators
    { private get; set; }

    [Import(typeof(IRedlineMarkups))]
    public IRedlineMarkups RedlineMarkups
    { private get; set; }

    [Import(typeof(IMeasurements))]
    public IMeasurements Measurements
    { private get; set; }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace
    { private get; set; }

    [Import(typeof(ModelViewPresentation))]
    public ModelViewPresentation ModelViewPresentation
    { private get; set; }

    [Import(typeof(ProjectManagement))]
    public ProjectManagement ProjectManagement
    { private get; set; }

    /// <summary>
    /// Unlike the other imports this one has a public getter; OnImportsSatisfied uses it to
    /// register the full-screen shortcuts.
    /// </summary>
    [Import(typeof(IKeyboardShortcutManager))]
    public IKeyboardShortcutManager KeyboardShortcutManager
    { get; set; }

    /// <summary>
    /// Reports the timer's IsEnabled state. Setting true sets the interval and starts the timer,
    /// and setting false stops it.
    /// </summary>
    public bool IsSlideShowRunning
    {
      get
      {
        return this.slideShowTimer.IsEnabled;
      }
      set
      {
        if (value)
        {
          // The tick period is the user's slide interval plus the camera animation time, both in
          // seconds. For example, an interval of 3 and a speed of 1.5 give a tick every 4.5 s, so
          // each slide stays still for the full interval after its camera move.
          this.slideShowTimer.Interval = TimeSpan.FromSeconds(this.ProjectData.UserProperties.SlideShowInterval + this.CameraAnimationSpeed);
          this.slideShowTimer.Start();
        }
        else
        {
          this.slideShowTimer.Stop();
        }

        this.slideShowTimer.IsEnabled = value;
        this.RaisePropertyChanged("IsSlideShowRunning");
      }
    }

    /// <summary>
    /// Read and written through the user properties, so the value persists with them. It is passed
    /// to LoadViewFrom and AnimateCamera as a duration in seconds.
    /// </summary>
    public double CameraAnimationSpeed
    {
      get
      {
        return this.ProjectData.UserProperties.SlideShowAnimationSpeed;
      }
      private set
      {
        this.ProjectData.UserProperties.SlideShowAnimationSpeed = value;
      }
    }

    /// <summary>
    /// True only when Ctrl is the sole modifier held; Ctrl+Shift counts as a move, not a copy.
    /// </summary>
    private bool IsCopying
    {
      get
      {
        return Keyboard.Modifiers == ModifierKeys.Control;
      }
    }

    /// <summary>
    /// Set true while an item hovers over the trash target and cleared on leave or drop, with
    /// change notification for bindings.
    /// </summary>
    public bool IsItemDraggedOverTrash
    {
      get
      {
        return this.isItemDraggedOverTrash;
      }
      set
      {
        this.isItemDraggedOverTrash = value;
        this.RaisePropertyChanged("IsItemDraggedOverTrash");
      }
    }

    /// <summary>
    /// Set true while an item hovers over the album target and cleared on leave or drop, with
    /// change notification for bindings.
    /// </summary>
    public bool IsItemDraggedOverAlbum
    {
      get
      {
        return this.isItemDraggedOverAlbum;
      }
      set
      {
        this.isItemDraggedOverAlbum = value;
        this.RaisePropertyChanged("IsItemDraggedOverAlbum");
      }
    }

    public ICommand ShowAlbumCommand
    { get; private set; }

    public ICommand CreateSnapshotCommand
    { get; private set; }

    public ICommand UpdateSnapshotCommand
    { get; private set; }

    public ICommand RemoveSnapshotCommand
    { get; private set; }

    public ICommand RemoveViewGroupCommand
    { get; private set; }

    public ICommand UngroupViewGroupCommand
    { get; private set; }

    public ICommand UngroupSnapshotCommand
    { get; private set; }

    public ICommand UngroupSnapshotsCommand
    { get; private set; }

    public ICommand GroupItemsCommand
    { get; private set; }

    public ICommand RemoveItemsCommand
    { get; private set; }

    public ICommand ItemActivatedCommand
    { get; private set; }

    public ICommand ItemsSelectedCommand
    { get; private set; }

    public ICommand DragOverCommand
    { get; private set; }

    public ICommand DragLeaveCommand
    { get; private set; }

    public ICommand DropCommand
    { get; private set; }

    public ICommand DragOverAlbumCommand
    { get; private set; }

    public ICommand DropOnAlbumCommand
    { get; private set; }

    public ICommand DragLeaveAlbumCommand
    { get; private set; }

    public ICommand DragOverTrashCommand
    { get; private set; }

    public ICommand DropOnTrashCommand
    { get; private set; }

    public ICommand DragLeaveTrashCommand
    { get; private set; }

    public ICommand StartStopSlideShowCommand
    { get; private set; }

    public ICommand SetProjectSnapshotCommand
    { get; private set; }

    public ICommand ViewFullScreenCommand
    { get; private set; }

    /// <summary>
    /// The album placeholder is created before the sources because GetViewGroupItems yields it.
    /// GetItems and GetViewGroupItems are iterators, so assigning them runs none of their body
    /// until they are enumerated.
    /// </summary>
    public ViewManagement()
    {
      this.albumGroup = new ViewStripAlbumGroupItem(this);

      this.Items = new CollectionBindingSource<ViewStripItem>() { ItemsSource = this.GetItems() };
      this.Groups = new CollectionBindingSource<ViewStripGroupItem>() { ItemsSource = this.GetViewGroupItems() };

      // Showing the album just clears ActiveGroup. Like most editing commands here, it is disabled
      // while the slide show runs.
      this.ShowAlbumCommand = new RelayCommand(a => this.ActiveGroup = null, a => !this.IsSlideShowRunning);
      this.CreateSnapshotCommand = new RelayCommand(a => this.CreateView(), a => !this.IsSlideShowRunning);
      // Overwrites the stored view with the current workspace state and then rebuilds the item's
      // preview.
      this.UpdateSnapshotCommand = new RelayCommand<ViewStripSnapshotItem>(i => { this.SaveViewInto(i.View); i.RefreshPreview(); }, a => !this.IsSlideShowRunning);
      // Asks for confirmation (silentRemove false). If the removed view was the last one in the
      // open group, the group is deleted and the strip returns to the root.
      this.RemoveSnapshotCommand = new RelayCommand<ViewStripSnapshotItem>(i => { this.RemoveSnapshot(i.View, false); this.RemoveActiveGroupIfEmpty(); this.Items.Refresh(); }, a => !this.IsSlideShowRunning);
      // RemoveViewGroup prompts on its own and deletes the group's views along with it. Both lists
      // refresh because the group disappears from each.
      this.RemoveViewGroupCommand = new RelayCommand<ViewStripGroupItem>(i => { this.RemoveViewGroup(i.ViewGroup); this.Groups.Refresh(); this.Items.Refresh(); });
      // Dissolves a root-level group into the root list at the group's position; it does nothing
      // while a group is open.
      this.UngroupViewGroupCommand = new RelayCommand<ViewStripGroupItem>(i =>
      {
        if (this.ActiveGroup != null)
        {
          return;
        }

        // Materialised before any link changes, because GetViewGroupItems reads the group's links
        // lazily and they are removed below.
        var items = this.GetViewGroupItems(i.ViewGroup).ToArray();

        this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
        {
          int index = list.IndexOf(i.ViewGroup.Identifier);

          if (index >= 0)
          {
            // Inserting the reversed items at one index keeps their original order. For root [A,
            // G, B] with G holding [x, y], y goes in at 1 and then x at 1, giving [A, x, y, G, B].
            Enumerable.Reverse(items).ForEach(j => list.Insert(index, j.View.Identifier));
            return;
          }

          // If the group is not in the root list, its views are appended at the end instead.
          list.AddRange(items.Select(j => j.View.Identifier));
        });

        // The cached wrapper is dropped, the group's Views links are removed without deleting the
        // views (now linked from the root), and finally the group itself is removed.
        this.viewGroupItems.Remove(i.ViewGroup);
        this.RemoveLinksKeepingViews(i.ViewGroup);
        this.ProjectData.ViewGroups.Remove(i.ViewGroup);

        this.Groups.Refresh();
        this.Items.Refresh();
      });

      // Moves one snapshot out of the open group to the front of the root list; it does nothing at
      // root level.
      this.UngroupSnapshotCommand = new RelayCommand<ViewStripSnapshotItem>(i =>
      {
        if (this.ActiveGroup == null)
        {
          return;
        }

        // The Views link from the group is removed first so the view no longer appears inside the
        // group.
        this.ProjectData.RemoveLink(LinkTypeNames.Views, this.ActiveGroup.ViewGroup.Identifier, i.View.Identifier);
        this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list => list.Insert(0, i.View.Identifier));

        // Leaves and deletes the group when this was its last snapshot.
        this.RemoveActiveGroupIfEmpty();
        this.Items.Refresh();
      });

      // Multi-select form of ungrouping. Reversing before inserting each at position 0 keeps the
      // selection order: for [p, q], q goes in first, then p, giving [p, q, ...].
      this.UngroupSnapshotsCommand = new RelayCommand<System.Collections.IEnumerable>(collection =>
      {
        if (this.ActiveGroup == null)
        {
          return;
        }

        this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
        {
          // ToArray copies the selection up front, and non-snapshot entries are skipped.
          foreach (var item in collection.OfType<ViewStripSnapshotItem>().Reverse().ToArray())
          {
            this.ProjectData.RemoveLink(LinkTypeNames.Views, this.ActiveGroup.ViewGroup.Identifier, item.View.Identifier);
            list.Insert(0, item.View.Identifier);
          }
        });

        this.RemoveActiveGroupIfEmpty();
        this.Items.Refresh();
      });

      // Builds a new group from the selected root items; it does nothing while a group is open.
      this.GroupItemsCommand = new RelayCommand<System.Collections.IEnumerable>(collection =>
      {
        if (this.ActiveGroup != null)
        {
          return;
        }

        var items = collection.OfType<ViewStripItem>().ToArray();

        // Every new group gets the localized default name read once at construction.
        var viewGroup = new ViewGroup { Name = this.newViewGroupDefaultName };

        this.ProjectData.ViewGroups.Add(viewGroup);

        // Snapshots are linked directly, and selected groups are flattened so their views join the
        // new group in selection order.
        this.ProjectData.UpdateLinks(LinkTypeNames.Views, viewGroup.Identifier, list =>
        {
          foreach (var item in items)
          {
            var snapshotItem = item as ViewStripSnapshotItem;
            var groupItem = item as ViewStripGroupItem;

            if (snapshotItem != null)
            {
              list.Add(item.Identifier);
            }
            else if (groupItem != null)
            {
              // A selected group contributes its child views rather than itself, so groups never
              // nest.
              list.AddRange(this.GetChildViews(groupItem.ViewGroup).Select(i => i.Identifier));
            }
          }
        });

        // The new group takes the first selected item's root position, and the other selected
        // items are removed from the root list. For root [A, B, G, C] with B, G and C selected, G
        // and C are removed and B is replaced, giving [A, N].
        this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
        {
          var first = items.First();
          var all = items.Skip(1);
          all.ForEach(i => list.Remove(i.Identifier));

          int index = list.IndexOf(first.Identifier);

          if (index >= 0)
          {
            list[index] = viewGroup.Identifier;
          }
          else
          {
            list.Add(viewGroup.Identifier);
          }
        });

        // The merged groups are dissolved with their views kept, since those views are now linked
        // from the new group.
        foreach (var item in items.OfType<ViewStripGroupItem>())
        {
          this.RemoveLinksKeepingViews(item.ViewGroup);
          this.ProjectData.ViewGroups.Remove(item.ViewGroup);
          this.viewGroupItems.Remove(item.ViewGroup);
        }

        this.Groups.Refresh();
        this.Items.Refresh();
      });

      // Asks once for the whole selection. Snapshots are then removed silently, but
      // RemoveViewGroup still asks again for each group.
      this.RemoveItemsCommand = new RelayCommand<System.Collections.IEnumerable>(collection =>
      {
        var message = Application.Current.FindStringResource("ViewManagement.RemoveView");
        var result = Shell.MessageBox.ShowQuestion(message, "Tekla BIMsight - " + Application.Current.FindStringResource("ViewManagement.RemoveView.Header"), MessageBoxButton.OKCancel);

        if (result == WpfMessageBoxResult.OK)
        {
          // ToArray copies the selection before removals change the lists it may be bound to.
          foreach (var item in collection.OfType<ViewStripItem>().ToArray())
          {
            if (item is ViewStripSnapshotItem)
            {
              this.RemoveSnapshot((item as ViewStripSnapshotItem).View, true);
              continue;
            }

            if (item is ViewStripGroupItem)
            {
              this.RemoveViewGroup((item as ViewStripGroupItem).ViewGroup);
              continue;
            }
          }

          // Run once after the loop so an emptied open group is deleted only once.
          this.RemoveActiveGroupIfEmpty();
          this.Groups.Refresh();
          this.Items.Refresh();
        }
      }, a => !this.IsSlideShowRunning);

      // Activation stops a running slide show first. A group item opens that group, and a snapshot
      // item loads its view with the default one-second animation.
      this.ItemActivatedCommand = new RelayCommand<ListViewItem>(item =>
      {
        if (this.IsSlideShowRunning)
        {
          this.StopSlideShow();
        }

        if (item.DataContext is ViewStripGroupItem)
        {
          this.ActiveGroup = item.DataContext as ViewStripGroupItem;
          return;
        }

        if (item.DataContext is ViewStripSnapshotItem)
        {
          this.LoadViewFrom((item.DataContext as ViewStripSnapshotItem).View);
        }
      });

      // Keeps only snapshot items from the selection, in the order given. The first entry is where
      // the slide show and next/previous navigation start.
      this.ItemsSelectedCommand = new RelayCommand<System.Collections.IEnumerable>(items =>
      {
        if (this.selectedItems != null)
        {
          this.selectedItems.Clear();
        }

        this.selectedItems = new List<ViewStripSnapshotItem>();

        foreach (ViewStripSnapshotItem snapshot in items.OfType<ViewStripSnapshotItem>())
        {
          this.selectedItems.Add(snapshot);
        }
      });

      // Sets the drop feedback as an item hovers over another strip item. Nothing is accepted
      // while the slide show runs.
      this.DragOverCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        if (this.IsSlideShowRunning)
        {
          e.Args.Effects = DragDropEffects.None;
          return;
        }

        var dragSource = e.Args.GetDragSource<ListViewItem>();
        var dropTarget = e.Args.GetDropTarget<ListViewItem>();

        if (dragSource == null || dropTarget == null)
        {
          return;
        }

        // Marks the dragged item as selected while it is being dragged.
        dragSource.IsSelected = true;

        // The previous target's indicator is cleared so only the current hover target shows one.
        if (this.targetViewStripItem != null)
        {
          this.targetViewStripItem.DragDropAction = DragDropAction.None;
        }

        var draggedViewStripItem = dragSource.DataContext as ViewStripItem;
        var targetViewStripItem = dropTarget.DataContext as ViewStripItem;

        this.targetViewStripItem = targetViewStripItem;

        if (this.targetViewStripItem != null)
        {
          // Hovering over itself without Ctrl shows no effect; with Ctrl it acts as a copy onto
          // itself.
          if ((dragSource == dropTarget) && !this.IsCopying)
          {
            e.Args.Effects = DragDropEffects.None;
            this.targetViewStripItem.DragDropAction = DragDropAction.None;
          }
          else
          {
            // The action comes from the pointer's horizontal position within the target item; see
            // GetDragDropAction.
            this.targetViewStripItem.DragDropAction = GetDragDropAction(dropTarget, e.Args);

            e.Args.Effects = this.IsCopying ? DragDropEffects.Copy : DragDropEffects.Move;

            if (this.targetViewStripItem.DragDropAction == DragDropAction.Combine)
            {
              // Combine is cancelled when a group is open, or when a group is dragged onto a
              // snapshot; combineIsAllowed is true exactly in those cases.
              var combineIsAllowed = this.ActiveGroup != null || (draggedViewStripItem is ViewStripGroupItem && targetViewStripItem is ViewStripSnapshotItem);

              if (combineIsAllowed)
              {
                e.Args.Effects = DragDropEffects.None;
                this.targetViewStripItem.DragDropAction = DragDropAction.None;
              }
            }
          }

          // Marked handled only when the target has a strip item as its data context.
          e.Args.Handled = true;
        }
      });

      // Clears the hover indicator when the pointer leaves; targetViewStripItem itself is kept
      // until the next drag over or drop.
      this.DragLeaveCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        if (this.targetViewStripItem != null)
        {
          this.targetViewStripItem.DragDropAction = DragDropAction.None;
        }
      });

      // Applies the action that DragOver stored on the target item.
      this.DropCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        if (this.IsSlideShowRunning)
        {
          e.Args.Effects = DragDropEffects.None;
          return;
        }

        var dragSource = e.Args.GetDragSource<ListViewItem>();
        var dropTarget = e.Args.GetDropTarget<ListViewItem>();

        if (dragSource == null || dropTarget == null)
        {
          return;
        }

        var draggedViewStripItem = dragSource.DataContext as ViewStripItem;
        var dropTargetViewStripItem = dropTarget.DataContext as ViewStripItem;

        // && binds tighter than ||, so a drop onto the same item is ignored only when Ctrl is not
        // held.
        if (draggedViewStripItem == null || dropTargetViewStripItem == null || (draggedViewStripItem == dropTargetViewStripItem) && !this.IsCopying)
        {
          return;
        }

        // targetSnapshotItem is the dragged item as a snapshot, and targetViewStripSnapshotItem is
        // the drop target as a snapshot. The two Group variables below split the same way.
        var targetSnapshotItem = draggedViewStripItem as ViewStripSnapshotItem;
        var targetViewStripSnapshotItem = dropTargetViewStripItem as ViewStripSnapshotItem;

        var draggedViewGroupItem = draggedViewStripItem as ViewStripGroupItem;
        var targetViewGroupItem = dropTargetViewStripItem as ViewStripGroupItem;

        switch (dropTargetViewStripItem.DragDropAction)
        {
          case DragDropAction.Combine:
          {
            // Two snapshots combine into a new group that takes the target's place in the root
            // list. When copying, the clone goes into the group and the original stays in the root
            // list.
            if ((targetSnapshotItem != null) && (targetViewStripSnapshotItem != null))
            {
              var viewGroup = new ViewGroup { Name = this.newViewGroupDefaultName };
              var items = new HashSet<ViewStripItem> { draggedViewStripItem, dropTargetViewStripItem };
              // A copy keeps the original name (changeName false) and is not in any list until
              // linked below.
              var view = this.IsCopying ? this.CloneView(targetSnapshotItem.View, false) : targetSnapshotItem.View;

              this.ProjectData.ViewGroups.Add(viewGroup);

              this.ProjectData.UpdateLinks(LinkTypeNames.Views, viewGroup.Identifier, list =>
              {
                foreach (var item in items)
                {
                  var snapshotItem = item as ViewStripSnapshotItem;
                  var groupItem = item as ViewStripGroupItem;

                  if (snapshotItem != null)
                  {
                    list.Add(item == draggedViewStripItem ? view.Identifier : item.Identifier);
                  }
                  else if (groupItem != null)
                  {
                    list.AddRange(this.GetChildViews(groupItem.ViewGroup).Select(i => i.Identifier));
                  }
                }

                // A Ctrl-drop onto itself groups the view with its copy.
                if (!list.Contains(targetViewStripSnapshotItem.View.Identifier))
                {
                  list.Add(targetViewStripSnapshotItem.View.Identifier);
                }
              });

              this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
              {
                // When moving, the dragged view leaves the root list so it appears only inside the
                // group; a fresh copy is not in the list, so nothing is removed.
                if (list.Contains(view.Identifier))
                {
                  list.Remove(view.Identifier);
                }

                // For root [A, B, C] with C dropped onto A, C is removed and A's slot is replaced,
                // giving [N, B].
                int indexForViewGroup = list.IndexOf(targetViewStripSnapshotItem.View.Identifier);

                if (indexForViewGroup >= 0)
                {
                  list[indexForViewGroup] = viewGroup.Identifier;
                }
                else
                {
                  list.Add(viewGroup.Identifier);
                }
              });

              // Only Groups is refreshed here; Items is refreshed after the switch for every case.
              this.Groups.Refresh();
            }
            else if ((targetSnapshotItem != null) && (targetViewGroupItem != null))
            {
              var view = this.IsCopying ? this.CloneView(targetSnapshotItem.View, false) : targetSnapshotItem.View;

              if (!this.IsCopying)
              {
                this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
                {
                  if (list.Contains(view.Identifier))
                  {
                    list.Remove(view.Identifier);
                  }
                });
              }

              this.ProjectData.AddLink(LinkTypeNames.Views, targetViewGroupItem.ViewGroup.Identifier, view.Identifier);
            }
            else if ((draggedViewGroupItem != null) && (targetViewGroupItem != null))
            {
              var viewGroup = this.IsCopying ? this.CloneViewGroup(draggedViewGroupItem.ViewGroup) : draggedViewGroupItem.ViewGroup;

              // FindLinkTargets is read for viewGroup, which is the copy when Ctrl is held, so the
              // original group keeps its views.
              this.ProjectData.UpdateLinks(LinkTypeNames.Views, targetViewGroupItem.ViewGroup.Identifier, list => list.AddRange(this.ProjectData.FindLinkTargets(LinkTypeNames.Views, viewGroup.Identifier)));
              this.RemoveLinksKeepingViews(viewGroup);
              this.ProjectData.ViewGroups.Remove(viewGroup);
              this.Groups.Refresh();
            }

            break;
          }

          // Every action other than Combine lands here, and any action other than InsertBefore,
          // including None, inserts after the target.
          default:
          {
            // Reordering happens in the root list when no group is open, or in the open group's
            // Views list otherwise.
            var listLinkName = this.ActiveGroup == null ? LinkTypeNames.ViewGroups : LinkTypeNames.Views;
            var subjectLinkIdentifier = this.ActiveGroup == null ? Project.CurrentProjectIdentifier : this.ActiveGroup.ViewGroup.Identifier;

            var viewSubjectSnapshot = targetSnapshotItem != null ? targetSnapshotItem.View : null;
            var viewSubjectViewGroup = draggedViewGroupItem != null ? draggedViewGroupItem.ViewGroup : null;

            Primitive sourcePrimitive = null;
            Primitive targetPrimitive = null;

            if ((viewSubjectSnapshot != null) || (viewSubjectViewGroup != null))
            {
              if (this.IsCopying)
              {
                // A copied snapshot gets the "copy of" name prefix here, unlike copies made by
                // Combine.
                sourcePrimitive = viewSubjectSnapshot != null ? (Primitive)this.CloneView(viewSubjectSnapshot, true) : (Primitive)this.CloneViewGroup(viewSubjectViewGroup);
              }
              else
              {
                sourcePrimitive = viewSubjectSnapshot ?? (Primitive)viewSubjectViewGroup;
              }
            }

            if (targetViewStripSnapshotItem != null)
            {
              targetPrimitive = targetViewStripSnapshotItem.View;
            }

            if (targetViewGroupItem != null)
            {
              targetPrimitive = targetViewGroupItem.ViewGroup;
            }

            this.ProjectData.UpdateLinks(listLinkName, subjectLinkIdentifier, list =>
            {
              // The source is removed before reinsertion so a move does not leave a duplicate
              // entry.
              if (list.Contains(sourcePrimitive.Identifier))
              {
                list.Remove(sourcePrimitive.Identifier);
              }

              if (dropTargetViewStripItem.DragDropAction == DragDropAction.InsertBefore)
              {
                list.InsertBefore(sourcePrimitive.Identifier, targetPrimitive.Identifier);
              }
              else
              {
                list.InsertAfter(sourcePrimitive.Identifier, targetPrimitive.Identifier);
              }
            });

            break;
          }
        }

        // The indicator and stored target are cleared so the next drag starts with no highlighted
        // item.
        if (this.targetViewStripItem != null)
        {
          this.targetViewStripItem.DragDropAction = DragDropAction.None;
        }

        this.targetViewStripItem = null;

        this.Items.Refresh();
      });

      // The album accepts only snapshots dragged out of an open group. The hover flag is set even
      // while the slide show runs.
      this.DragOverAlbumCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        this.IsItemDraggedOverAlbum = true;

        if (this.IsSlideShowRunning)
        {
          e.Args.Effects = DragDropEffects.None;
          return;
        }

        var dragSource = e.Args.GetDragSource<ListViewItem>();

        if (dragSource == null)
        {
          return;
        }

        var draggedViewStripItem = dragSource.DataContext as ViewStripSnapshotItem;

        if (this.ActiveGroup == null || draggedViewStripItem == null)
        {
          e.Args.Effects = DragDropEffects.None;
        }
        else
        {
          e.Args.Effects = DragDropEffects.Move;
        }

        e.Args.Handled = true;
      });

      // Dropping a snapshot on the album moves it out of the open group to the front of the root
      // list.
      this.DropOnAlbumCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        var dragSource = e.Args.GetDragSource<ListViewItem>();
        var draggedViewStripItem = dragSource != null ? dragSource.DataContext as ViewStripSnapshotItem : null;

        if (this.IsSlideShowRunning || (this.ActiveGroup == null) || (draggedViewStripItem == null))
        {
          e.Args.Effects = DragDropEffects.None;
        }
        else
        {
          this.ProjectData.RemoveLink(LinkTypeNames.Views, this.ActiveGroup.ViewGroup.Identifier, draggedViewStripItem.View.Identifier);
          this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list => list.Insert(0, draggedViewStripItem.View.Identifier));

          this.RemoveActiveGroupIfEmpty();
          this.Items.Refresh();
        }

        // The hover flag is cleared on every drop, accepted or not.
        this.IsItemDraggedOverAlbum = false;
      });

      this.DragLeaveAlbumCommand = new RelayCommand(a => this.IsItemDraggedOverAlbum = false);

      // The trash accepts any strip item, whether a snapshot or a group.
      this.DragOverTrashCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        this.IsItemDraggedOverTrash = true;

        if (this.IsSlideShowRunning)
        {
          e.Args.Effects = DragDropEffects.None;
          return;
        }

        var dragSource = e.Args.GetDragSource<ListViewItem>();

        if (dragSource == null || !(dragSource.DataContext is ViewStripItem))
        {
          e.Args.Effects = DragDropEffects.None;
        }
        else
        {
          e.Args.Effects = DragDropEffects.Move;
        }

        e.Args.Handled = true;
      });

      // The removal, including its confirmation prompt, runs through
      // Application.Current.InvokeLater rather than directly inside the drop handler.
      this.DropOnTrashCommand = new RelayCommand<Event<DragEventArgs>>(e =>
      {
        var dragSource = e.Args.GetDragSource<ListViewItem>();

        if (this.IsSlideShowRunning || dragSource == null)
        {
          e.Args.Effects = DragDropEffects.None;
        }
        else
        {
          var viewGroupItem = dragSource.DataContext as ViewStripGroupItem;
          var snapshotItem = dragSource.DataContext as ViewStripSnapshotItem;

          if (viewGroupItem != null)
          {
            Application.Current.InvokeLater(() =>
            {
              this.RemoveViewGroup(viewGroupItem.ViewGroup);
              this.Groups.Refresh();
              this.Items.Refresh();
            });
          }
          else if (snapshotItem != null)
          {
            Application.Current.InvokeLater(() =>
            {
              // silentRemove is false, so dropping a snapshot on the trash still asks for
              // confirmation.
              this.RemoveSnapshot(snapshotItem.View, false);
              this.RemoveActiveGroupIfEmpty();
              this.Items.Refresh();
            });
          }
        }

        this.IsItemDraggedOverTrash = false;
      });

      this.DragLeaveTrashCommand = new RelayCommand(a => this.IsItemDraggedOverTrash = false);

      // Enabled while running, so the show can be stopped, or when a group is open, because
      // ResetSlideShow reads ActiveGroup.ViewGroup.
      this.StartStopSlideShowCommand = new RelayCommand(a =>
      {
        if (this.IsSlideShowRunning)
        {
          this.StopSlideShow();
        }
        else
        {
          this.StartSlideShow();
        }
      }, a => this.IsSlideShowRunning || this.ActiveGroup != null);

      // Each tick advances one slide; the timer keeps firing until stopped, and the queue wraps
      // around.
      this.slideShowTimer.Tick += (s, e) => this.ShowNextSlide();

      // The project's preview image becomes a copy of the snapshot's stored preview bitmap.
      this.SetProjectSnapshotCommand = new RelayCommand<ViewStripSnapshotItem>(item => this.ProjectData.ActiveProject.PreviewImage = item.View.PreviewImage.Clone() as Bitmap, a => !this.IsSlideShowRunning);

      // Loads the view with a one-second camera animation and then enters full screen.
      this.ViewFullScreenCommand = new RelayCommand<ViewStripSnapshotItem>(item =>
      {
        this.LoadViewFrom(item.View, 1d);
        this.ModelViewPresentation.EnterFullScreen();
      });
    }

    /// <summary>
    /// Called when imports have been satisfied
    /// </summary>
    public void OnImportsSatisfied()
    {
      // Subscriptions are made here rather than in the constructor because they need the imported
      // services. When the model parts become ready, both lists are rebuilt.
      this.ProjectData.ModelParts.Ready += (s, e) =>
      {
        this.Groups.Refresh();
        this.Items.Refresh();
      };

      // GetRootViews and GetChildViews read only links owned by the current principal. When this
      // user's root list is missing or resolves to nothing, it is seeded from the root lists owned
      // by other users.
      this.ProjectManagement.Activated += (s, e) =>
      {
        if (this.ProjectData.ActiveProject == null)
        {
          return;
        }

        var ownViewListLink = this.ProjectData.Links.OfSource(Project.CurrentProjectIdentifier, LinkTypeNames.ViewGroups).FirstOrDefault(link => link.Owner == this.Principal.Identity.Identifier);
        var markupAlbumListLinks = this.ProjectData.Links.OfSource(Project.CurrentProjectIdentifier, LinkTypeNames.ViewGroups).Where(link => link.Owner != this.Principal.Identity.Identifier).ToArray();
        var allOthersGroupItems = markupAlbumListLinks.SelectMany(link => link.To).From(this.ProjectData.Views, this.ProjectData.ViewGroups);

        if (ownViewListLink == null || !ownViewListLink.To.From(this.ProjectData.Views, this.ProjectData.ViewGroups).Any())
        {
          // The root list becomes every view and group from the other users' lists, concatenated
          // in link order.
          this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, allOthersGroupItems.Select(item => item.Identifier).ToArray());

          var allOthersGroupIdItemNames = markupAlbumListLinks.SelectMany(link => link.To, (link, to) => new { link, to });
          var allOthersGroups = allOthersGroupIdItemNames.Select(a => new { a, viewGroup = this.ProjectData.ViewGroups[a.to] }).Where(a => a.viewGroup != null);
          // OfSource with a null link type collects every link from those groups.
          var allOthersGroupListLinks = allOthersGroups.SelectMany(a => this.ProjectData.Links.OfSource(a.a.to, null));

          // The groups' links are copied only when none of them already belong to the current
          // principal, which avoids writing over existing ones.
          if (allOthersGroupListLinks.All(link => link.Owner != this.Principal.Identity.Identifier))
          {
            foreach (var link in allOthersGroupListLinks)
            {
              this.ProjectData.UpdateLinks(LinkTypeNames.Views, link.From, link.To);
            }
          }
        }
      };

      this.Workspace.Changed += (s, e) =>
      {
        // Only history changes are forwarded, and they are raised with null event arguments.
        if (e is HistoryChangedEventArgs)
        {
          if (this.ViewStripItemActivated != null)
          {
            this.ViewStripItemActivated(this, null);
          }
        }
      };

      this.ProjectManagement.Closing += (s, e) => this.StopSlideShow();

      // N, B and C act only in full screen. V also needs an active project and an open group, and
      // it toggles the slide show.
      var shortcuts = new Dictionary<KeyboardShortcut, Action>
      {
        { new KeyboardShortcut(Key.N, ModifierKeys.None), () => { if (this.ModelViewPresentation.IsFullScreen) this.ShowNextSnapshot(); } },
        { new KeyboardShortcut(Key.B, ModifierKeys.None), () => { if (this.ModelViewPresentation.IsFullScreen) this.ShowPreviousSnapshot(); } },
        { new KeyboardShortcut(Key.C, ModifierKeys.None), () => { if (this.ModelViewPresentation.IsFullScreen) this.CreateView(); } },
        { new KeyboardShortcut(Key.V, ModifierKeys.None), () => { if (this.ProjectData.ActiveProject != null && this.ActiveGroup != null && this.ModelViewPresentation.IsFullScreen) { if (this.IsSlideShowRunning) this.StopSlideShow(); else this.StartSlideShow(); } } }
      };

      this.KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
    }

    /// <summary>
    /// Returns the same wrapper for a View on every refresh. This lets IndexOf and Equals lookups
    /// against selectedItems still match after the strip is rebuilt.
    /// </summary>
    public ViewStripSnapshotItem GetSnapshotItem(View view)
    {
      var item = this.snapshotItems.GetOrAdd(view, added => new ViewStripSnapshotItem(this) { View = added });

      return item;
    }

    /// <summary>
    /// Cached the same way per ViewGroup. Removing a group also drops its entry so a later item is
    /// built fresh.
    /// </summary>
    public ViewStripGroupItem GetViewGroupItem(ViewGroup viewGroup)
    {
      var item = this.viewGroupItems.GetOrAdd(viewGroup, added => new ViewStripGroupItem(this) { ViewGroup = added });

      return item;
    }

    /// <summary>
    /// Maps the resolved root primitives to cached wrappers in root order; primitives that are
    /// neither a View nor a ViewGroup are skipped.
    /// </summary>
    public IEnumerable<ViewStripItem> GetRootLevelItems()
    {
      foreach (var item in this.GetRootViews())
      {
        var snapshot = item as View;
        var viewGroup = item as ViewGroup;

        if (snapshot != null)
        {
          yield return this.GetSnapshotItem(snapshot);

          continue;
        }

        if (viewGroup != null)
        {
          yield return this.GetViewGroupItem(viewGroup);

          continue;
        }
      }
    }

    /// <summary>
    /// Wraps the group's child views, which come only from the current principal's links, in
    /// root-independent order.
    /// </summary>
    public IEnumerable<ViewStripSnapshotItem> GetViewGroupItems(ViewGroup viewGroup)
    {
      foreach (var snapshot in this.GetChildViews(viewGroup))
      {
        yield return this.GetSnapshotItem(snapshot);
      }
    }

    /// <summary>
    /// Applies a stored view to the workspace: presentation style, grids, indicators, per-part
    /// colors, visibility and selection, clip planes, measurements and redlines. The camera
    /// animation over animationSpeed seconds comes last.
    /// </summary>
    public void LoadViewFrom(View view, double animationSpeed = 1d)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      // Workspace.Save is called only when CanSave reports true, before any state is overwritten.
      if (this.Workspace.CanSave)
      {
        this.Workspace.Save();
      }

      // Solid when the view is neither wireframe nor transparent. Wireframe wins over transparent.
      // Transparent mode always uses 0.2, not the stored level. The level goes first: setting it
      // also switches the style.
      if (!view.Wireframe && !view.Transparent)
      {
        this.ModelViewPresentation.Transparency = 1f;
        this.ModelViewPresentation.IsSolid = true;
      }
      else
      {
        if (view.Wireframe)
        {
          this.ModelViewPresentation.Transparency = view.TransparencyLevel;
          this.ModelViewPresentation.IsWireframe = true;
        }
        else if (view.Transparent)
        {
          this.ModelViewPresentation.Transparency = .2f;
          this.ModelViewPresentation.IsTransparent = true;
        }
      }

      Tekla.Reviewer.ViewModel.ProjectWorkspace.SnapshotManager.SetVisibleGridsIntoView(this.Workspace, view);

      this.ModelViewPresentation.IsGhost = view.Ghost;
      // The document and note toggles are set inside SuppressChanges; the issue filters below are
      // set outside it.
      this.Workspace.SuppressChanges(() => this.DocumentIndicators.IsEnabled = view.IsDocumentsEnabled);
      this.Workspace.SuppressChanges(() => this.NoteIndicators.IsEnabled = view.IsNotesEnabled);

      this.IssueIndicators.IsAssignedEnabled = view.IsAssignedEnabled;
      this.IssueIndicators.IsCriticalEnabled = view.IsCriticalEnabled;
      this.IssueIndicators.IsIgnoredEnabled = view.IsIgnoredEnabled;
      this.IssueIndicators.IsNewEnabled = view.IsNewEnabled;
      this.IssueIndicators.IsPendingEnabled = view.IsPendingEnabled;
      this.IssueIndicators.IsResolvedEnabled = view.IsResolvedEnabled;

      // Each saved part-model entry is matched to a loaded model by its model file identifier, else
      // through its fingerprint links, so the stored arrays are indexed by position in PartModels.
      var partModelLinks = view.PartModels.Select(partModel => this.ProjectData.FindLinkTargets(LinkTypeNames.ModelFingerprints, partModel)).ToArray();
      // Hidden starts as every workspace object, and each loaded model removes its stored visible
      // parts. Objects not covered by any matched model therefore stay hidden.
      var colors = new Dictionary<ReferenceObject, Color>();
      var hidden = this.Workspace.Objects.ToHashSet();
      var selected = new HashSet<ReferenceObject>();

      #region set visible, selected & colors for view part models
      foreach (var model in this.ProjectData.ModelParts.LoadedModels)
      {
        var fingerprint = model.ModelFile.ModelIdentifier;

        int index = Array.IndexOf(view.PartModels, model.ModelFile.Identifier);
        // Falls back to the fingerprint links when the model's file identifier is not in
        // PartModels; -1 means this model has no stored state.
        index = index > -1 ? index : partModelLinks.IndexOf(f => f.Contains(fingerprint));

        if (index > -1 && index < view.PartColors.Length)
        {
          // Each model's color array holds 4 bytes per part index in A, R, G, B order. For
          // example, [255,255,0,0, 0,0,0,0] makes part 0 opaque red and leaves part 1 as
          // Color.Empty.
          for (var i = 0; i < view.PartColors[index].Length / 4; i++)
          {
            var a = view.PartColors[index][4 * i];
            var r = view.PartColors[index][4 * i + 1];
            var g = view.PartColors[index][4 * i + 2];
            var b = view.PartColors[index][4 * i + 3];

            // All four bytes zero is how GetColorBytes records a part with no color, so it maps
            // back to Color.Empty.
            var color = (a == 0 && r == 0 && g == 0 && b == 0) ? Color.Empty : Color.FromArgb(a, r, g, b);

            foreach (var part in model.GetParts(i))
            {
              colors[part.ReferenceObject] = color;
            }
          }
        }

        if (index > -1 && index < view.VisibleParts.Length)
        {
          // The stored bytes are unpacked to a bit mask, and the parts whose bits are set are made
          // visible.
          hidden.ExceptWith(GetReferenceObjects(model, view.VisibleParts[index].ToBitArray()));
        }

        if (index > -1 && index < view.SelectedParts.Length)
        {
          selected.UnionWith(GetReferenceObjects(model, view.SelectedParts[index].ToBitArray()));
        }
      }
      #endregion

      #region set visible, selected & colors for all other
      // The hidden and selected sets replace the workspace's current ones rather than adding to
      // them.
      this.Workspace.Objects.ReplaceHidden(hidden);
      this.Workspace.Objects.ReplaceSelected(selected);

      // When the view has no colors for any loaded model, every object is reset to Color.Empty
      // instead of keeping its current color.
      if (colors.Count > 0)
      {
        this.Workspace.Objects.SetColor(colors);
      }
      else
      {
        this.Workspace.Objects.SetColor(Color.Empty, Workspace.Objects, true);
      }
      #endregion

      this.Workspace.SuppressChanges(() =>
      {
        // Clip planes, measurements and redlines are cleared and refilled inside SuppressChanges,
        // so the view's contents replace rather than add to what is on screen.
        this.Workspace.ClipPlanes.Clear();

        foreach (var plane in view.ClippingPlanes)
        {
          this.Workspace.ClipPlanes.Add(plane.Location, plane.Direction);
        }

        this.Measurements.Clear();

        foreach (var measurement in view.Measurements)
        {
          this.Measurements.Add(measurement);
        }

        this.RedlineMarkups.Clear();
        foreach (var redline in ProjectData.GetRedlines(view))
        {
          this.RedlineMarkups.Add(redline);
        }
      });

      this.Workspace.Manipulator.AnimateCamera(view.Camera, TimeSpan.FromSeconds(animationSpeed));
    }

    /// <summary>
    /// Captures the current workspace into the view: preview image, redline copies, per-model
    /// color/visibility/selection arrays, grids, indicator filters, display style, camera, clip
    /// planes, measurements and transparency level.
    /// </summary>
    public void SaveViewInto(View view)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      view.PreviewImage = this.Workspace.RenderToBitmap(SnapshotSettings.LargeSize);

      var clonedRedlines = new List<Redline>();

      // Each on-screen redline is cloned with a new identifier and added to the project, so the
      // view keeps its own copies even if the live markup changes.
      this.RedlineMarkups.ForEach(redline =>
      {
        var clonedMarkup = (Redline)redline.Clone();
        clonedMarkup.Identifier = Primitive.CreateIdentifier(Redline.LibraryName);
        clonedRedlines.Add(clonedMarkup);
        this.ProjectData.Redlines.Add((Redline)clonedMarkup);
      });

      this.ProjectData.SetRedlines(view, clonedRedlines);

      // SortedList keys the three arrays by model file identifier, so they come out in the same
      // sorted order as PartModels, which LoadViewFrom indexes by position. Two loaded models with
      // the same file identifier make Add throw.
      var colors = new SortedList<string, byte[]>();
      var partVisibilities = new SortedList<string, byte[]>();
      var partSelections = new SortedList<string, byte[]>();

      foreach (var model in this.ProjectData.ModelParts.LoadedModels)
      {
        colors.Add(model.ModelFile.Identifier, this.GetColorBytes(model));
        partVisibilities.Add(model.ModelFile.Identifier, this.GetVisibilityMask(model).ToByteArray());
        partSelections.Add(model.ModelFile.Identifier, this.GetSelectionMask(model).ToByteArray());
      }

      view.CreateVisibleGrids(this.Workspace.Grids.Visible.ToArray());

      // PartModels takes the keys of partVisibilities. The same keys were added to all three
      // lists, so index n refers to the same model in every array.
      view.PartModels = partVisibilities.Keys.ToArray();
      view.PartColors = colors.Values.ToArray();
      view.VisibleParts = partVisibilities.Values.ToArray();
      view.SelectedParts = partSelections.Values.ToArray();

      view.IsAssignedEnabled = this.IssueIndicators.IsAssignedEnabled;
      view.IsCriticalEnabled = this.IssueIndicators.IsCriticalEnabled;
      view.IsIgnoredEnabled = this.IssueIndicators.IsIgnoredEnabled;
      view.IsNewEnabled = this.IssueIndicators.IsNewEnabled;
      view.IsPendingEnabled = this.IssueIndicators.IsPendingEnabled;
      view.IsResolvedEnabled = this.IssueIndicators.IsResolvedEnabled;
      view.IsNotesEnabled = this.NoteIndicators.IsEnabled;
      view.IsDocumentsEnabled = this.DocumentIndicators.IsEnabled;
      view.Transparent = this.ModelViewPresentation.IsTransparent;
      view.Wireframe = this.ModelViewPresentation.IsWireframe;
      view.Ghost = this.ModelViewPresentation.IsGhost;

      view.Camera.CopyFrom(this.Workspace.Camera);
      view.ClippingPlanes = Enumerable.Select(this.Workspace.ClipPlanes, i => new ClipPlane(i)).ToArray();
      view.Measurements = this.Measurements.ToArray();

      // The level is stored whatever the style, but LoadViewFrom uses it only for wireframe views.
      view.TransparencyLevel = this.ModelViewPresentation.Transparency;
    }

    /// <summary>
    /// Optionally enters full screen, builds the queue starting from the current selection, shows
    /// the first slide at once, and then starts the timer.
    /// </summary>
    public void StartSlideShow()
    {
      if (this.ProjectData.UserProperties.FullScreenSlideShow)
      {
        this.ModelViewPresentation.EnterFullScreen();
      }

      this.ResetSlideShow(true);
      this.ShowNextSlide();
      this.IsSlideShowRunning = true;
    }

    public void StopSlideShow()
    {
      // Full screen is exited only if it was entered for a running slide show and a project is
      // still active.
      if (this.ProjectData.ActiveProject != null
        && this.ProjectData.UserProperties.FullScreenSlideShow
        && this.IsSlideShowRunning)
      {
        this.ModelViewPresentation.ExitFullScreen();
      }

      this.IsSlideShowRunning = false;
    }

    /// <summary>
    /// Stops the slide show, drops every cached wrapper so items are rebuilt from project data, and
    /// returns the strip to the root level.
    /// </summary>
    void IResetToDefault.ResetToDefault()
    {
      this.StopSlideShow();

      snapshotItems.Clear();
      viewGroupItems.Clear();

      Groups.Refresh();
      ActiveGroup = null;
      Items.Refresh();
    }

    /// <summary>
    /// Read from the application's string resources when the instance is created.
    /// </summary>
    private readonly string newViewGroupDefaultName = Application.Current.FindStringResource("ViewManagement.NewGroup");
    private readonly Dictionary<View, ViewStripSnapshotItem> snapshotItems = new Dictionary<View, ViewStripSnapshotItem>();
    private readonly Dictionary<ViewGroup, ViewStripGroupItem> viewGroupItems = new Dictionary<ViewGroup, ViewStripGroupItem>();
    /// <summary>
    /// The two-second interval is replaced when the slide show starts.
    /// </summary>
    private readonly DispatcherTimer slideShowTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

    /// <summary>
    /// Placeholder that always heads Groups; choosing it clears ActiveGroup.
    /// </summary>
    private readonly ViewStripGroupItem albumGroup;
    private ViewStripGroupItem activeGroup;
    /// <summary>
    /// The strip item currently showing a drop indicator, or null.
    /// </summary>
    private ViewStripItem targetViewStripItem;
    /// <summary>
    /// Remaining slides of the current pass; it is rebuilt from the open group once empty.
    /// </summary>
    private Queue<ViewStripSnapshotItem> slideShowQueue;
    /// <summary>
    /// Only snapshot items from the last selection; null until ItemsSelectedCommand first runs.
    /// </summary>
    private List<ViewStripSnapshotItem> selectedItems;
    private bool isItemDraggedOverTrash;
    private bool isItemDraggedOverAlbum;

    private IEnumerable<ViewStripItem> GetItems()
    {
      if (this.ActiveGroup != null)
      {
        foreach (var item in this.GetViewGroupItems(this.ActiveGroup.ViewGroup))
        {
          yield return item;
        }
      }
      else
      {
        foreach (var item in this.GetRootLevelItems())
        {
          yield return item;
        }
      }
    }

    /// <summary>
    /// Only Views links owned by the current principal count, and their target identifiers are
    /// resolved against ProjectData.Views.
    /// </summary>
    private IEnumerable<View> GetChildViews(ViewGroup viewGroup)
    {
      return this.ProjectData.Links
        .OfSource(viewGroup.Identifier, LinkTypeNames.Views)
        .Where(link => link.Owner == this.Principal.Identity.Identifier)
        .SelectMany(i => i.To)
        .From(this.ProjectData.Views);
    }

    /// <summary>
    /// The root list is the current principal's ViewGroups links from the project. When that
    /// resolves to nothing, Views-type links from the project are used instead.
    /// </summary>
    private IEnumerable<Primitive> GetRootViews()
    {
      var rootViews = this.ProjectData
        .Links
        .OfSource(Project.CurrentProjectIdentifier, LinkTypeNames.ViewGroups)
        .Where(link => link.Owner == this.Principal.Identity.Identifier)
        .SelectMany(i => i.To)
        .From(this.ProjectData.Views, this.ProjectData.ViewGroups);

      // rootViews is a deferred query, so Any() runs it once here and the caller's enumeration
      // runs it again.
      if (!rootViews.Any())
      {
        rootViews = this.ProjectData
          .Links
          .OfSource(Project.CurrentProjectIdentifier, LinkTypeNames.Views)
          .Where(link => link.Owner == this.Principal.Identity.Identifier)
          .SelectMany(i => i.To)
          .From(this.ProjectData.Views, this.ProjectData.ViewGroups);
      }

      return rootViews;
    }

    public IEnumerable<ViewStripGroupItem> GetViewGroupItems()
    {
      yield return this.albumGroup;

      foreach (var item in this.GetRootLevelItems().OfType<ViewStripGroupItem>())
      {
        yield return item;
      }
    }

    /// <summary>
    /// Does nothing without an active project. Otherwise it captures the workspace into a new view,
    /// appends it to the open group or the root list, and scrolls the strip to it.
    /// </summary>
    private void CreateView()
    {
      if (this.ProjectData.ActiveProject == null)
      {
        return;
      }

      var view = new View { Name = Application.Current.FindStringResource("ViewManagement.NewView") };

      this.SaveViewInto(view);

      this.ProjectData.Views.Add(view);

      if (this.ActiveGroup == null)
      {
        this.ProjectData.UpdateLinks(LinkTypeNames.ViewGroups, Project.CurrentProjectIdentifier, list =>
          {
            // Before appending, identifiers that resolve to neither a view nor a group are pruned,
            // and the new view is added only once.
            list.RemoveAll(predicate => this.ProjectData.Views[predicate] == null && this.ProjectData.ViewGroups[predicate] == null);

            if (!list.Contains(view.Identifier))
            {
              list.Add(view.Identifier);
            }
          });
      }
      else
      {
        this.ProjectData.UpdateLinks(LinkTypeNames.Views, this.ActiveGroup.ViewGroup.Identifier, list =>
          {
            list.RemoveAll(predicate => this.ProjectData.Views[predicate] == null && this.ProjectData.ViewGroups[predicate] == null);

            if (!list.Contains(view.Identifier))
            {
              list.Add(view.Identifier);
            }
          });
      }

      this.Items.Refresh();

      // Found by identifier after the refresh, because the wrapper is created during enumeration.
      var createdItem = this.Items.FirstOrDefault(i => i.Identifier.Equals(view.Identifier));

      if (this.ScrollIntoView != null)
      {
        this.ScrollIntoView(this, new EventArgs<ViewStripItem>(createdItem));
      }
    }

    /// <summary>
    /// Deletes the view's redlines and their links, then the view's own links, then the view. When
    /// silentRemove is false it asks first, and Cancel leaves everything unchanged.
    /// </summary>
    private void RemoveSnapshot(View view, bool silentRemove)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      if (!silentRemove)
      {
        var message = Application.Current.FindStringResource("ViewManagement.RemoveView");
        var result = Shell.MessageBox.ShowQuestion(message, "Tekla BIMsight - " + Application.Current.FindStringResource("ViewManagement.RemoveView.Header"), MessageBoxButton.OKCancel);

        if (result == WpfMessageBoxResult.Cancel)
        {
          return;
        }
      }

      foreach (var markup in this.ProjectData.GetRedlines(view).ToArray())
      {
        this.ProjectData.RemoveLinks(markup.Identifier);
        this.ProjectData.Redlines.Remove(markup);
      }

      this.ProjectData.RemoveLinks(view.Identifier);
      this.ProjectData.Views.Remove(view);
    }

    /// <summary>
    /// Always asks for confirmation. The group's views are deleted silently, then the group's
    /// links, the group and its cached wrapper are removed.
    /// </summary>
    private void RemoveViewGroup(ViewGroup viewGroup)
    {
      if (viewGroup == null)
      {
        throw new ArgumentNullException("viewGroup");
      }

      var message = Application.Current.FindStringResource("ViewManagement.RemoveGroup");
      var result = Shell.MessageBox.ShowQuestion(message, "Tekla BIMsight - " + Application.Current.FindStringResource("ViewManagement.RemoveGroup.Header"), MessageBoxButton.OKCancel);

      if (result == WpfMessageBoxResult.Cancel)
      {
        return;
      }

      // ToArray copies the child list, because RemoveSnapshot removes the very links it is read
      // from.
      foreach (var snapshot in this.GetChildViews(viewGroup).ToArray())
      {
        this.RemoveSnapshot(snapshot, true);
      }

      this.ProjectData.RemoveLinks(viewGroup);
      this.ProjectData.ViewGroups.Remove(viewGroup);
      this.viewGroupItems.Remove(viewGroup);
    }

    /// <summary>
    /// Deletes the open group once it has no snapshots left and returns the strip to the root
    /// level.
    /// </summary>
    private void RemoveActiveGroupIfEmpty()
    {
      if (this.ActiveGroup == null)
      {
        return;
      }

      var item = this.ActiveGroup;
      var items = this.GetViewGroupItems(item.ViewGroup).ToArray();

      if (items.Length == 0)
      {
        // ActiveGroup is cleared before the group is deleted; the setter stops the slide show and
        // refreshes Items.
        this.ActiveGroup = null;

        this.ProjectData.RemoveLinks(item.ViewGroup);
        this.ProjectData.ViewGroups.Remove(item.ViewGroup);

        this.Groups.Refresh();
      }
    }

    /// <summary>
    /// Views links delete their targets with them; the group's views live on elsewhere, so they are
    /// unlinked first.
    /// </summary>
    private void RemoveLinksKeepingViews(ViewGroup viewGroup)
    {
      // ToArray copies the targets before the links are removed one by one; RemoveLinks then
      // clears what remains.
      foreach (var identifier in this.ProjectData.FindLinkTargets(LinkTypeNames.Views, viewGroup.Identifier).ToArray())
      {
        this.ProjectData.RemoveLink(LinkTypeNames.Views, viewGroup.Identifier, identifier);
      }

      this.ProjectData.RemoveLinks(viewGroup);
    }

    /// <summary>
    /// Returns the reference objects of the parts whose bits are set in the mask.
    /// </summary>
    private static IEnumerable<ReferenceObject> GetReferenceObjects(Model model, System.Collections.BitArray mask)
    {
      return model.GetParts(mask).Select(i => i.ReferenceObject);
    }

    /// <summary>
    /// Sized MaximumIndex + 1 parts × 4 bytes. For example, MaximumIndex 2 gives 12 bytes, and a
    /// colored part with Index 1 fills bytes 4–7. Parts without a color stay all zero.
    /// </summary>
    private byte[] GetColorBytes(Model model)
    {
      var bytes = new byte[(model.MaximumIndex + 1) * 4];

      foreach (var part in model.Parts)
      {
        int i = part.Index * 4;
        Color color = default(Color);

        if (this.Workspace.Objects.GetColor(part.ReferenceObject, out color))
        {
          bytes[i++] = color.A;
          bytes[i++] = color.R;
          bytes[i++] = color.G;
          bytes[i++] = color.B;
        }
      }

      return bytes;
    }

    /// <summary>
    /// One bit per part, set when the part is visible in the workspace.
    /// </summary>
    private System.Collections.BitArray GetVisibilityMask(Model model)
    {
      var visibleParts = model.Parts.Where(part => this.Workspace.Objects.IsVisible(part.ReferenceObject));
      return model.GetBits(visibleParts);
    }

    /// <summary>
    /// A part counts as selected only if it is also visible.
    /// </summary>
    private System.Collections.BitArray GetSelectionMask(Model model)
    {
      var selectedParts = model.Parts.Where(part => this.Workspace.Objects.IsVisible(part.ReferenceObject) && this.Workspace.Objects.IsSelected(part.ReferenceObject));
      return model.GetBits(selectedParts);
    }

    /// <summary>
    /// Queues the open group's snapshots. For a group [a, b, c, d] with c selected, the list trims
    /// to [c, d]; c is not the group's first item, so it is dequeued and d is shown first. With a
    /// selected, or a selection outside the group, the queue is the whole group.
    /// </summary>
    private void ResetSlideShow(bool startFromSelected)
    {
      var list = this.GetViewGroupItems(this.ActiveGroup.ViewGroup).ToList();
      var firstInList = list.First();

      if (startFromSelected && this.selectedItems != null && this.selectedItems.Count > 0)
      {
        var start = list.FindIndex(item => item.Equals(this.selectedItems[0]));

        if (start > 0)
        {
          list.RemoveRange(0, start);
        }
      }

      this.slideShowQueue = new Queue<ViewStripSnapshotItem>(list);

      if (this.slideShowQueue.Any() && this.slideShowQueue.First() != firstInList)
      {
        this.slideShowQueue.Dequeue();
      }
    }

    /// <summary>
    /// An empty queue is rebuilt from the start of the group without using the selection, so the
    /// show loops.
    /// </summary>
    private void ShowNextSlide()
    {
      if (this.slideShowQueue.Count == 0)
      {
        this.ResetSlideShow(false);
      }

      var item = this.slideShowQueue.Dequeue();

      if (this.ViewStripItemActivated != null)
      {
        this.ViewStripItemActivated(this, new EventArgs<ViewStripItem>(item));
      }

      this.LoadViewFrom(item.View, this.CameraAnimationSpeed);
    }

    /// <summary>
    /// Setting IsSlideShowRunning false only stops the timer, so full screen is kept, unlike
    /// StopSlideShow.
    /// </summary>
    private void ShowSnapshot(bool next)
    {
      if (this.IsSlideShowRunning)
      {
        this.IsSlideShowRunning = false;
      }

      int selectedItemIndex = 0;
      var items = this.GetItems().OfType<ViewStripSnapshotItem>().ToList();

      if (items.Count == 0)
      {
        return;
      }

      // With no selection, the first snapshot is shown. Otherwise the index wraps: with 3 items
      // and index 2, next gives 0, and previous from index 0 gives 2.
      if (selectedItems != null && selectedItems.Count > 0)
      {
        // A selection not in the list gives -1, so next shows the first item and previous shows
        // the last.
        selectedItemIndex = items.IndexOf(selectedItems[0]);

        if (next)
        {
          selectedItemIndex = selectedItemIndex + 1 < items.Count() ? selectedItemIndex + 1 : 0;
        }
        else
        {
          selectedItemIndex = selectedItemIndex - 1 >= 0 ? selectedItemIndex - 1 : items.Count - 1;
        }
      }

      var item = items[selectedItemIndex];

      if (this.ViewStripItemActivated != null)
      {
        this.ViewStripItemActivated(this, new EventArgs<ViewStripItem>(item));
      }

      this.LoadViewFrom(item.View, this.CameraAnimationSpeed);
    }

    private void ShowNextSnapshot()
    {
      this.ShowSnapshot(true);
    }

    private void ShowPreviousSnapshot()
    {
      this.ShowSnapshot(false);
    }

    /// <summary>
    /// Uses the pointer's x within the target item, with width w. Positions left of w − 75 insert
    /// before; at or past w − 75 the result is Combine if x ≤ 75, else insert after. For w = 200,
    /// Combine never occurs. For w = 120, x below 45 inserts before, 45–75 combines and above 75
    /// inserts after. Positions outside the item give None.
    /// </summary>
    private static DragDropAction GetDragDropAction(ListViewItem dropTarget, DragEventArgs dragEventArgs)
    {
      var x = dragEventArgs.GetPosition(dropTarget).X;
      var w = dropTarget.ActualWidth;

      if (x >= 0 && x <= w)
      {
        if (x < (w - 75))
        {
          return DragDropAction.InsertBefore;
        }
        else if (x <= 75)
        {
          return DragDropAction.Combine;
        }
        else
        {
          return DragDropAction.InsertAfter;
        }
      }

      return DragDropAction.None;
    }

    /// <summary>
    /// The copy gets a new identifier and a "copy of" name prefix and is added to the project. Each
    /// child view is copied under its own name and linked to the copy in the same order.
    /// </summary>
    private ViewGroup CloneViewGroup(ViewGroup viewGroup)
    {
      if (viewGroup == null)
      {
        throw new ArgumentNullException("viewGroup");
      }

      var clonedViewGroup = (ViewGroup)viewGroup.Clone();
      clonedViewGroup.Identifier = Primitive.CreateIdentifier(ViewGroup.LibraryName);
      clonedViewGroup.Name = string.Format("{0} {1}", Application.Current.FindStringResource("ViewManagement.CopyOf"), clonedViewGroup.Name);

      this.ProjectData.ViewGroups.Add(clonedViewGroup);

      this.ProjectData.UpdateLinks(LinkTypeNames.Views, clonedViewGroup.Identifier, list =>
      {
        this.GetChildViews(viewGroup).ToArray().ForEach(snapshot => list.Add(this.CloneView(snapshot, false).Identifier));
      });

      return clonedViewGroup;
    }

    /// <summary>
    /// The copy gets a new identifier and, when changeName is true, a "copy of" name prefix. It is
    /// added to ProjectData.Views but linked nowhere; callers place it.
    /// </summary>
    private View CloneView(View view, bool changeName = true)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      var clonedView = (View)view.Clone();
      clonedView.Identifier = Primitive.CreateIdentifier(Tekla.Reviewer.Primitives.View.LibraryName);

      if (changeName)
      {
        clonedView.Name = string.Format("{0} {1}", Application.Current.FindStringResource("ViewManagement.CopyOf"), clonedView.Name);
      }

      this.ProjectData.Views.Add(clonedView);

      return clonedView;
    }
  }
}
