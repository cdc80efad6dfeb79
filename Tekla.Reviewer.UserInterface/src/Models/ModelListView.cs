/*
 * Presents the project's models and model groups as a flat WPF list and links it to the 3D
 * workspace. Clicking rows selects their objects and visible grids, and hovering highlights them.
 * Dragging rows reorders models and groups inside the list, and dropping supported files from
 * outside hands them to the model list for loading. Drag state is kept in a few fields: the press
 * point and row come from mouse-down, the adorners live from drag-enter until drop or leave, and a
 * per-instance data format marks drags that started in this list. All collaborators arrive through
 * MEF imports, which must be set before the template is applied or any event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Shell;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.Models
{
    /// <summary>
    /// Exported so MEF creates it and fills its imports, then calls OnImportsSatisfied, where the
    /// items source and event subscriptions are set up.
    /// </summary>
    [Export(typeof(ModelListView))]
    internal class ModelListView : ListView, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Name of the rename editor part inside a group row's control template, looked up when a
        /// group name is to be edited.
        /// </summary>
        private const string NameTextBoxBlockElement = "PART_NameTextBoxBlock";
        private const string ModelListAutomationId = "ModelList";

        /// <summary>
        /// Points the default style key at this type so that WPF applies the theme style written
        /// for ModelListView rather than the plain ListView style.
        /// </summary>
        static ModelListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ModelListView),
                new FrameworkPropertyMetadata(typeof(ModelListView)));
        }

        /// <summary>
        /// Runs once MEF has set every import, so ModelList and MainWindow are available here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ItemsSource = ModelList.Items;

            // A newly added group's name editor gets focus right away so the user can type a name
            // for it.
            ModelList.GroupAdded += (s, e) =>
                {
                    SetFocusOnNameTextBoxBlock(ModelList.GetGroup(e.Value));
                };

            // Any mouse release anywhere in the main window cancels a removal that is waiting for
            // confirmation.
            MainWindow.PreviewMouseUp += (s, e) =>
                {
                    // Background priority lets the current click finish its own handling before
                    // the removal is cancelled, so a click that confirms a removal is processed
                    // first.
                    Async.InvokeLater(
                        this,
                        () => ModelList.CancelRemoving(),
                        DispatcherPriority.Background);

                    // Left unhandled so the mouse-up keeps routing to the element that was
                    // actually clicked.
                    e.Handled = false;
                };
        }

        /// <summary>
        /// Handlers are attached here, after the template exists, and the row containers they
        /// inspect come from this template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Captured by the click handler, so it keeps its value between clicks and acts as the
            // anchor for Shift range selection.
            var lastClickIndex = -1;

            // Click model(s) to select object(s) in workspace
            MouseLeftButtonUp += (s, e) =>
            {
                // The click may land on any child element of a row, so the search climbs to the
                // enclosing row. A click outside every row gives -1 as the index.
                var treeViewItem = e.OriginalSource.FindParent<ListViewItem>();
                var item = treeViewItem.GetDataContext() as ModelListItem;
                var group = treeViewItem.GetDataContext() as ModelListItemGroup;
                var indexOfClickedModel = (treeViewItem != null)
                                              ? ItemContainerGenerator.IndexFromContainer(treeViewItem)
                                              : -1;

                var referenceObjectsToSelect = new List<ReferenceObject>();
                var gridsToSelect = new List<IGrid>();

                // First pass gathers the objects and grids to act on, and the second switch
                // decides how they are applied. Modifier combinations not listed, such as Alt,
                // match neither switch and change nothing.
                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.None:
                    case ModifierKeys.Control:
                        if (item != null && item.Model.IsLoaded())
                        {
                            // Select clicked model
                            referenceObjectsToSelect.AddRange(item.Model.ReferenceObjects);
                            // Only grids that are available and visible and belong to this model's
                            // file are included.
                            gridsToSelect.AddRange(GetVisibleGridsByModel(item));
                        }
                        else if (group != null)
                        {
                            // Select all the models within the group
                            var models = ModelList.GetItems(group.ModelGroup).Where(i => i.Model.IsLoaded()).ToList();
                            referenceObjectsToSelect.AddRange(models.SelectMany(i => i.Model.ReferenceObjects));
                            gridsToSelect.AddRange(GetVisibleGridsByModels(models));
                        }

                        break;
                    // Both Shift variants gather every row from the anchor to the clicked row,
                    // inclusive. They need a valid anchor that is still inside the current item
                    // count.
                    case ModifierKeys.Shift:
                    case ModifierKeys.Control | ModifierKeys.Shift:
                        // Select all the models between the last clicked one and the clicked one
                        if (indexOfClickedModel > -1 && lastClickIndex > -1 && lastClickIndex < Items.Count)
                        {
                            // Works in either direction: with an anchor at 5 and a click at 2,
                            // start is 2 and end is 5, so rows 2, 3, 4 and 5 are used.
                            var start = Math.Min(indexOfClickedModel, lastClickIndex);
                            var end = Math.Max(indexOfClickedModel, lastClickIndex);

                            for (var index = start; index <= end; index++)
                            {
                                var itemInsideRange = Items[index] as ModelListItem;
                                var groupInsideRange = Items[index] as ModelListItemGroup;

                                if (itemInsideRange != null && itemInsideRange.Model.IsLoaded())
                                {
                                    referenceObjectsToSelect.AddRange(itemInsideRange.Model.ReferenceObjects);
                                    gridsToSelect.AddRange(GetVisibleGridsByModel(itemInsideRange));
                                }
                                else if (groupInsideRange != null)
                                {
                                    var modelsInsideRange = ModelList.GetItems(groupInsideRange.ModelGroup)
                                                                     .Where(gm => gm.Model.IsLoaded())
                                                                     .ToList();

                                    referenceObjectsToSelect.AddRange(
                                        modelsInsideRange.SelectMany(gm => gm.Model.ReferenceObjects));
                                    gridsToSelect.AddRange(GetVisibleGridsByModels(modelsInsideRange));
                                }
                            }
                        }

                        break;
                }

                // None and Shift replace the selection, Control toggles each gathered object, and
                // Control+Shift adds to the current selection.
                switch (Keyboard.Modifiers)
                {
                    case ModifierKeys.None:
                        Workspace.Objects.ReplaceSelected(referenceObjectsToSelect);
                        Workspace.Grids.ReplaceSelected(gridsToSelect);
                        // Plain and Control clicks move the anchor, while Shift clicks keep it so
                        // that later Shift clicks extend from the same row.
                        lastClickIndex = indexOfClickedModel;
                        break;
                    // The anchor stays unchanged, so Shift-clicking a second row reselects the
                    // range from the original anchor instead of adding to the previous range.
                    case ModifierKeys.Shift:
                        Workspace.Objects.ReplaceSelected(referenceObjectsToSelect);
                        Workspace.Grids.ReplaceSelected(gridsToSelect);
                        break;
                    case ModifierKeys.Control:
                        Workspace.Objects.ToggleSelected(referenceObjectsToSelect);
                        Workspace.Grids.ToggleSelected(gridsToSelect);
                        lastClickIndex = indexOfClickedModel;
                        break;
                    case ModifierKeys.Control | ModifierKeys.Shift:
                        Workspace.Objects.Select(referenceObjectsToSelect);
                        Workspace.Grids.Select(gridsToSelect);
                        break;
                }
            };

            // Highlight models
            MouseMove += (s, e) =>
                {
                    // The row's data context decides what is hovered: a single model or a whole
                    // group.
                    var item = e.OriginalSource.FindParentDataContext<ListViewItem, ModelListItem>();
                    var group = e.OriginalSource.FindParentDataContext<ListViewItem, ModelListItemGroup>();

                    // Models that are unloaded or marked for removal are not highlighted.
                    if (item != null && item.Model.IsLoaded() && !item.IsRemoving)
                    {
                        var grids = GetVisibleGridsByModel(item);
                        Workspace.Grids.ReplaceHighlighted(grids);

                        Workspace.Objects.ReplaceHighlighted(item.Model.ReferenceObjects);
                    }
                    else if (group != null)
                    {
                        var models = ModelList.GetItems(group.ModelGroup).Where(i => i.Model.IsLoaded()).ToList();
                        Workspace.Objects.ReplaceHighlighted(models.SelectMany(i => i.Model.ReferenceObjects));
                        Workspace.Grids.ReplaceHighlighted(GetVisibleGridsByModels(models));
                    }
                };

            // Unhighlight models
            MouseLeave += (s, e) =>
                {
                    // Leaving the list clears every highlight, both objects and grids.
                    Workspace.Objects.UnhighlightAll();
                    Workspace.Grids.UnhighlightAll();
                };

            // Gives UI automation a fixed identifier to find the list by.
            AutomationProperties.SetAutomationId(this, ModelListAutomationId);
        }

        /// <summary>
        /// Concatenates the visible grids of every given model into one deferred sequence; an empty
        /// model list yields an empty sequence.
        /// </summary>
        private IEnumerable<IGrid> GetVisibleGridsByModels(IEnumerable<ModelListItem> models)
        {
            IEnumerable<IGrid> grids = Enumerable.Empty<IGrid>();
            return models.Aggregate(grids, (current, model) => current.Concat(GetVisibleGridsByModel(model)));
        }

        /// <summary>
        /// Matches grids to a model by file name and returns a deferred query, so the workspace
        /// grid state is read when the result is enumerated.
        /// </summary>
        private IEnumerable<IGrid> GetVisibleGridsByModel(ModelListItem model)
        {
            return Workspace.Grids.Where(g => g.IsAvailable && g.IsVisible &&
                g.ModelFileName.Equals(model.Model.ModelFile.Name));
        }

        /// <summary>
        /// Base key handling runs first, then Space is set back to unhandled, so the press keeps
        /// routing after the list has processed it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Never toggle checkbox with space key
            if (e.Key == Key.Space)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Mirrors OnKeyDown so that the key-up of Space is also left unhandled after base
        /// handling.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Never toggle checkbox with space key
            if (e.Key == Key.Space)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Stores the current name before editing so RenameModelGroupAccepted can restore it.
        /// </summary>
        [CommandHandler("RenameModelGroup", typeof(ModelListItemGroup))]
        public void RenameModelGroup(ModelListItemGroup group)
        {
            if (group != null)
            {
                group.PreviousName = group.Name;
                SetFocusOnNameTextBoxBlock(group);
            }
        }

        /// <summary>
        /// Accepts the new name only if no other group already uses it.
        /// </summary>
        [CommandHandler("RenameModelGroupAccepted", typeof(ModelListItemGroup))]
        public void RenameModelGroupAccepted(ModelListItemGroup group)
        {
            if (group != null)
            {
                // The comparison ignores case under the invariant culture, and the group's own
                // ModelGroup is excluded. Renaming to "STEEL" when another group is named "Steel"
                // therefore counts as a clash.
                var groups = from i in ProjectData.ModelGroups
                             where i != @group.ModelGroup
                             where String.Equals(i.Name, @group.Name, StringComparison.InvariantCultureIgnoreCase)
                             select i;

                // On a clash the name goes back to the value stored by RenameModelGroup.
                if (groups.Any())
                {
                    group.Name = group.PreviousName;
                }
            }
        }

        /// <summary>
        /// Records where the press happened and on which row, for the drag check in
        /// OnPreviewMouseMove. The point is taken relative to the root element, the same reference
        /// used while moving.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(null);
            _pickedItem = (e.OriginalSource as DependencyObject).FindParent<ListViewItem>();

            base.OnPreviewMouseDown(e);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // A drag starts only while the left button is held, the press began on a row, and the
            // pointer is not inside a TextBox, so text selection in the rename editor still works.
            if (e.LeftButton == MouseButtonState.Pressed &&
                _pickedItem != null && IsSourceElementDraggable(e.OriginalSource))
            {
                var dragOffset = e.GetPosition(null) - _startPoint;
                if (DraggedFarEnough(dragOffset))
                {
                    // The data is stored under this instance's own format key, which lets the drag
                    // handlers tell internal drags from outside data.
                    var draggableItem = ItemContainerGenerator.ItemFromContainer(_pickedItem);
                    var data = new DataObject(_formatKey, draggableItem);
                    // DoDragDrop does not return until the drop or cancel has finished, and the
                    // preview drag handlers below run while it is in progress.
                    DragDrop.DoDragDrop(this, data, DragDropEffects.Move);
                }
            }

            base.OnPreviewMouseMove(e);
        }

        /// <summary>
        /// For a drag that started in this list, the adorners are created on the row under the
        /// pointer. Other drags fall through to base handling.
        /// </summary>
        protected override void OnPreviewDragEnter(DragEventArgs e)
        {
            var draggedItem = GetDraggedItem(e);
            var dropTarget = SelectDropTarget(e);

            if (draggedItem != null && dropTarget != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(dropTarget);

                // An insertion line appears only where CanDropHere allows a drop.
                if (CanDropHere(draggedItem, dropTarget, e))
                {
                    // Insertion line
                    _insertionAdorner = new InsertionAdorner(layer, dropTarget)
                        {
                            PanelOrientation = GetPanelOrientation(dropTarget),
                            InsertAfter = InsertAfter(dropTarget, e)
                        };
                }
                {
                    // "Ghost" item
                    Point relativePoint = e.GetPosition(dropTarget);
                    // The ghost copy of the dragged item is created for any internal drag over a
                    // row, whether or not the spot allows a drop.
                    _draggedAdorner = new DraggedAdorner(draggedItem, ItemTemplate, layer, dropTarget);
                    _draggedAdorner.SetPosition(relativePoint.X, relativePoint.Y);
                }
            }
            else
            {
                base.OnPreviewDragEnter(e);
            }
        }

        /// <summary>
        /// Sets the drag effect and keeps the adorners in step with the pointer.
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            // When the main window does not accept drops, every drag is refused here before
            // anything else is checked.
            if (!Application.Current.MainWindow.AllowDrop)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // External files all with supported extensions are shown as a copy, and the internal
            // drag logic is skipped.
            var itemDraggedFromOutside = GetItemDraggedFromOutside(e);
            if (itemDraggedFromOutside != null)
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
                return;
            }

            // For data from other sources the dragged item is null, so CanDropHere returns false
            // and the effect becomes None.
            var draggedItem = GetDraggedItem(e);
            var dropTarget = SelectDropTarget(e);

            if (dropTarget != null)
            {
                // On a spot that is not allowed the insertion line is removed, so it does not
                // point at an invalid place.
                if (!CanDropHere(draggedItem, dropTarget, e))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;

                    // Dropping the reference here tells the branch below to build a new line once
                    // the pointer reaches a valid spot again.
                    if (_insertionAdorner != null)
                    {
                        _insertionAdorner.Dispose();
                        _insertionAdorner = null;
                    }
                }
                else
                {
                    // If adorners don't exist (i.e. last dragover was on non-valid spot), 
                    // create new adorner 
                    if (_insertionAdorner == null)
                    {
                        // Builds a new insertion line because the previous spot was invalid or no
                        // line existed yet.
                        var layer = AdornerLayer.GetAdornerLayer(dropTarget);
                        _insertionAdorner = new InsertionAdorner(layer, dropTarget)
                        {
                            PanelOrientation = GetPanelOrientation(dropTarget),
                            InsertAfter = InsertAfter(dropTarget, e)
                        };
                    }
                    else if (_insertionAdorner != null)
                    {
                        // Recomputes which half of the row the pointer is over and redraws the
                        // line on that side.
                        _insertionAdorner.InsertAfter = InsertAfter(dropTarget, e);
                        _insertionAdorner.InvalidateVisual();
                        e.Handled = true;
                    }
                    
                    // Move "ghost" item
                    if (_draggedAdorner != null)
                    {
                        Point relativePoint = e.GetPosition(dropTarget);
                        _draggedAdorner.SetPosition(relativePoint.X, relativePoint.Y);
                    }
                }
            }
            else
            {
                base.OnPreviewDragOver(e);
            }
        }

        /// <summary>
        /// Removes both adorners when an internal drag leaves, so no leftover line or ghost remains
        /// on screen.
        /// </summary>
        protected override void OnPreviewDragLeave(DragEventArgs e)
        {
            var draggedItem = GetDraggedItem(e);

            if (draggedItem != null)
            {
                RemoveAdorners();
            }
            else
            {
                base.OnPreviewDragLeave(e);
            }
        }

        /// <summary>
        /// Handles two kinds of drop: supported files from outside and rows dragged within this
        /// list.
        /// </summary>
        protected override void OnPreviewDrop(DragEventArgs e)
        {
            var draggedItem = GetDraggedItem(e);
            var dropTarget = SelectDropTarget(e);

            // External drop: each supported file is handed to the model list along with its
            // stream.
            if (draggedItem == null && DataObjectHelper.IsDroppedDataSupported(e.Data))
            {
                var acceptedFileNames = new List<string>();
                var draggedFileNames = DataObjectHelper.GetMemoryStreams(e.Data);
                foreach (var file in draggedFileNames)
                {
                    // Files are deduplicated by file name without directory, so of two files named
                    // the same in different folders only the first is loaded.
                    if (ModelFile.IsSupportedExtension(file.Item2) && !acceptedFileNames.Contains(Path.GetFileName(file.Item2)))
                    {
                        acceptedFileNames.Add(Path.GetFileName(file.Item2));
                        ModelList.ModelDroppedFromExternalSource(file.Item2, file.Item1); // Path, stream
                    }
                }

                return;
            }

            // Internal drop, reached only when the drag started in this list and there is a row
            // under or near the pointer.
            if (draggedItem != null && dropTarget != null)
            {
                // A snapshot of the flat rows, in which groups and models are interleaved, used
                // for index lookups below.
                var itemsList = Items.Cast<object>().ToList();
                var dropped = GetDroppedOnItem(dropTarget);

                if (dropped != null && draggedItem != dropped)
                {
                    if (draggedItem is ModelListItem)
                    {
                        if (dropped is ModelListItem)
                        {
                            // Dragged to under ModelListItem
                            var dragged = (ModelListItem)draggedItem;
                            var dropItem = (ModelListItem)dropped;
                            var dropItemsGroup = dropItem.Group;
                            // Position of the target model within its group's file list. With
                            // files [A, B, C] and a drop on B, this is 1; the bottom half moves
                            // the dragged file to 2, between B and C, and the top half to 1.
                            var modelFiles = ProjectData.GetChildModelFiles(dropItemsGroup.ModelGroup).IndexOf(dropItem.ModelFile);

                            // The half of the target row under the pointer picks the slot before
                            // or after it.
                            if (InsertAfter(dropTarget, e))
                            {
                                // Dragging over bottom half of the item
                                ModelList.MoveToGroup(dragged.ModelFile, dropItemsGroup.ModelGroup, modelFiles + 1);
                            }
                            else
                            {
                                // Dragging over top half of the item
                                ModelList.MoveToGroup(dragged.ModelFile, dropItemsGroup.ModelGroup, modelFiles);
                            }
                        }
                        else if (dropped is ModelListItemGroup)
                        {
                            if (InsertAfter(dropTarget, e))
                            {
                                // Dragged to under ModelListItemGroup
                                var dragged = (ModelListItem)draggedItem;
                                var dropGroup = (ModelListItemGroup)dropped;
                                // Dropping on the lower half of a group row makes the model that
                                // group's first entry.
                                ModelList.MoveToGroup(dragged.ModelFile, dropGroup.ModelGroup, 0);
                            }
                            else
                            {
                                // Dragged to the ModelListItemGroup
                                var idropIndex = itemsList.IndexOf(dropped) - 1;
                                // Dropping on the upper half of a group row uses the row just
                                // above it. FindGroup maps that row to its group, and its flat
                                // index is passed as the position. The very first row has nothing
                                // above it, so nothing moves.
                                if (idropIndex >= 0)
                                {
                                    var dragged = (ModelListItem)draggedItem;
                                    var dropGroup = FindGroup(itemsList, idropIndex);
                                    ModelList.MoveToGroup(dragged.ModelFile, dropGroup.ModelGroup, idropIndex);
                                }
                            }
                        }
                    }
                    else if (draggedItem is ModelListItemGroup)
                    {
                        var dragged = (ModelListItemGroup)draggedItem;
                        // Groups are reordered as a flat list of group rows; the models follow
                        // their group.
                        var flatGroupsList = itemsList.OfType<ModelListItemGroup>().ToList();

                        if (dropped is ModelListItem)
                        {
                            var dropModel = (ModelListItem)dropped;
                            var dropGroup = dropModel.Group;
                            // Dropping a group on one of its own models leaves the order as it
                            // was.
                            if (dragged != dropGroup)
                            {
                                // The dragged group goes directly after the group that owns the
                                // target model.
                                flatGroupsList.Remove(dragged);
                                var index = flatGroupsList.IndexOf(dropGroup);
                                flatGroupsList.Insert(index + 1, dragged);
                            }
                        }
                        else if (dropped is ModelListItemGroup)
                        {
                            // The dragged group is removed before the target index is read, so the
                            // index refers to the shortened list. With [G1, G2, G3], dropping G1
                            // on the lower half of G3 gives [G2, G3] and index 1, and inserting at
                            // 2 yields [G2, G3, G1].
                            flatGroupsList.Remove(dragged);
                            var dropGroup = (ModelListItemGroup)dropped;
                            var dropIndex = flatGroupsList.IndexOf(dropGroup);

                            if (InsertAfter(dropTarget, e))
                            {
                                // Dragged to under ModelListItemGroup
                                flatGroupsList.Insert(dropIndex + 1, dragged);
                            }
                            else
                            {
                                // Dragged to the ModelListItemGroup
                                flatGroupsList.Insert(dropIndex, dragged);
                            }
                        }

                        // The new order is written to the project and the view is refreshed to
                        // show it.
                        ProjectData.SetRootModelGroups(flatGroupsList.Select(i => i.ModelGroup));
                        ModelList.Items.Refresh();
                    }
                }

                // Adorners are removed after every internal drop, even one that moved nothing.
                RemoveAdorners();

                return;
            }

            base.OnPreviewDrop(e);
        }

        /// <summary>
        /// Returns the group a row belongs to: the group itself for a group row, or the owning
        /// group for a model row. An index out of range gives null.
        /// </summary>
        private static ModelListItemGroup FindGroup(List<object> items, int index)
        {
            if (index >= 0 && index < items.Count)
            {
                var item = items[index];
                if (item is ModelListItem)
                {
                    return ((ModelListItem)item).Group;
                }

                if (item is ModelListItemGroup)
                {
                    return (ModelListItemGroup)item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gives the group's rename editor focus and selects its text, so typing replaces the name.
        /// </summary>
        private void SetFocusOnNameTextBoxBlock(ModelListItemGroup group, int retryCount = 3)
        {
            var groupItem = ItemContainerGenerator.ContainerFromItem(group) as ListViewItem;
            if (groupItem != null)
            {
                var textBoxBlock = groupItem.Template.FindName(NameTextBoxBlockElement, groupItem) as TextBoxBlock;
                if (textBoxBlock != null)
                {
                    textBoxBlock.Focus();
                    textBoxBlock.SelectAll();
                }
            }
            else if (retryCount > 0)
            {
                // The row container may not be generated yet, for example just after a group is
                // added. The call is retried at background priority, at most three more times.
                Async.InvokeLater(this, () => SetFocusOnNameTextBoxBlock(@group, retryCount - 1), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Outside any row, such as in the empty space below the items, the last row is used, so
        /// drops there land at the end. An empty list returns null.
        /// </summary>
        private ListViewItem SelectDropTarget(DragEventArgs e)
        {
            var dropTarget = ContainerFromElement(e.OriginalSource as DependencyObject) as ListViewItem;

            if (dropTarget == null && Items.Count > 0)
            {
                var lastItem = Items.Count - 1;
                dropTarget = ItemContainerGenerator.ContainerFromIndex(lastItem) as ListViewItem;
            }
            return dropTarget;
        }

        /// <summary>
        /// Returns the dropped file paths only when every file has a supported extension, otherwise
        /// null.
        /// </summary>
        private object GetItemDraggedFromOutside(DragEventArgs e)
        {
            if (DataObjectHelper.IsDroppedDataSupported(e.Data))
            {
                var fileNames = DataObjectHelper.GetMemoryStreams(e.Data);
                if (fileNames.All(t => ModelFile.IsSupportedExtension(t.Item2)))
                {
                    return DataObjectHelper.GetMemoryStreams(e.Data).Select(t => t.Item2);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns data only for drags carrying this instance's format key. Data from other sources
        /// gives null.
        /// </summary>
        private object GetDraggedItem(DragEventArgs e)
        {
            return e.Data.GetData(_formatKey);
        }

        /// <summary>
        /// Maps a row container back to the model or group it shows.
        /// </summary>
        private object GetDroppedOnItem(ListViewItem dropTarget)
        {
            return ItemContainerGenerator.ItemFromContainer(dropTarget);
        }

        /// <summary>
        /// Sets where a drop is allowed; OnPreviewDragEnter and OnPreviewDragOver use it to show or
        /// remove the insertion line.
        /// </summary>
        private bool CanDropHere(object draggedItem, ListViewItem dropTarget, DragEventArgs e)
        {
            if (draggedItem != null && dropTarget != null)
            {
                var dropped = GetDroppedOnItem(dropTarget);
                // An item cannot be dropped onto itself.
                if (draggedItem == dropped)
                {
                    return false;
                }

                // A dragged sequence of strings is accepted anywhere.
                if (draggedItem is IEnumerable<string>)
                {
                    return true;
                }

                if (draggedItem is ModelListItem) // Model
                {
                    if (dropped is ModelListItem)
                    {
                        return true;
                    }

                    // A model dropped on a group row is accepted on its lower half. On the upper
                    // half it is accepted unless the group is the very first row, since there is
                    // nothing above it to join.
                    if (dropped is ModelListItemGroup) // Group
                    {
                        if (InsertAfter(dropTarget, e))
                        {
                            return true;
                        }

                        var firstInGroup = Items[0];
                        return firstInGroup != dropped; // Dragging to under 1st item is ok but not over it
                    }
                }
                
                if (draggedItem is ModelListItemGroup) // Group
                {
                    // A group dropped on a model is allowed only on the lower half of that group's
                    // last model, which is the point just after the whole group.
                    if (dropped is ModelListItem) // Model
                    {
                        if (InsertAfter(dropTarget, e))
                        {
                            var dropModel = (ModelListItem)dropped;
                            var dropGroup = dropModel.Group;
                            var groupsLastModel = ProjectData
                                .GetChildModelFiles(dropGroup.ModelGroup)
                                .ToList();
                            // The last entry in the target model's group, compared by model file
                            // with the model under the pointer.
                            var lastInGroup = groupsLastModel[groupsLastModel.Count - 1];
                            return lastInGroup == dropModel.ModelFile;
                        }

                        return false;
                    }

                    // The upper half of a group row is always allowed. The lower half is allowed
                    // only for a collapsed group, since an expanded group's models follow directly
                    // under it.
                    if (dropped is ModelListItemGroup) // Group
                    {
                        if (InsertAfter(dropTarget, e))
                        {
                            var dropGroup = (ModelListItemGroup)dropped;
                            return !dropGroup.IsExpanded;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Disposes and clears both adorners; fields already null are skipped, so calling it twice
        /// is harmless.
        /// </summary>
        private void RemoveAdorners()
        {
            if (_insertionAdorner != null)
            {
                _insertionAdorner.Dispose();
                _insertionAdorner = null;
            }

            if (_draggedAdorner != null)
            {
                _draggedAdorner.Dispose();
                _draggedAdorner = null;
            }
        }

        /// <summary>
        /// For a vertical panel the lower half counts as after, decided by a strictly greater
        /// comparison. With a row 20 high, Y = 12 is after and Y = 10 is before.
        /// </summary>
        private static bool InsertAfter(ListViewItem dropTarget, DragEventArgs e)
        {
            Point position = e.GetPosition(dropTarget);
            if (GetPanelOrientation(dropTarget) == Orientation.Vertical)
            {
                return position.Y > (dropTarget.ActualHeight / 2);
            }

            return position.X > (dropTarget.ActualWidth / 2);
        }

        /// <summary>
        /// Reads the orientation of the nearest ancestor panel. Panels that are neither StackPanel
        /// nor WrapPanel count as vertical.
        /// </summary>
        private static Orientation GetPanelOrientation(ListViewItem dropTarget)
        {
            var parentPanel = dropTarget.FindParent<Panel>();
            var parentOrientation = Orientation.Vertical;

            if (parentPanel is StackPanel)
            {
                parentOrientation = (parentPanel as StackPanel).Orientation;
            }
            else if (parentPanel is WrapPanel)
            {
                parentOrientation = (parentPanel as WrapPanel).Orientation;
            }

            return parentOrientation;
        }

        /// <summary>
        /// Either axis alone can start the drag. If both system minimums were 4, an offset of (3,
        /// 5) would start one because the Y distance exceeds its limit.
        /// </summary>
        private static bool DraggedFarEnough(Vector dragOffset)
        {
            return Math.Abs(dragOffset.X) > SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(dragOffset.Y) > SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// Walks up from the source element: a ListViewItem reached first means draggable, and a
        /// TextBox reached first means not draggable.
        /// </summary>
        private static bool IsSourceElementDraggable(object source)
        {
            var sourceElement = source as DependencyObject;
            while (sourceElement != null)
            {
                if (sourceElement is ListViewItem)
                {
                    return true;
                }

                if (sourceElement is TextBox)
                {
                    return false;
                }

                sourceElement = sourceElement.GetParent();
            }

            return false;
        }

        /// <summary>
        /// Each instance gets its own format name from a shared counter, such as "ModelListView1",
        /// so a drag is recognised only by the list it started from.
        /// </summary>
        private readonly string _formatKey = "ModelListView" + Interlocked.Increment(ref _formatKeyCounter);
        /// <summary>
        /// Press position relative to the root element, set on mouse-down and compared in
        /// OnPreviewMouseMove.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Row under the last mouse press; null when the press missed every row, which prevents a
        /// drag.
        /// </summary>
        private ListViewItem _pickedItem;
        /// <summary>
        /// Ghost of the dragged item; it lives from drag-enter until drop or leave.
        /// </summary>
        private DraggedAdorner _draggedAdorner;
        /// <summary>
        /// Insertion line; null while the pointer is over a spot where a drop is not allowed.
        /// </summary>
        private InsertionAdorner _insertionAdorner;
        /// <summary>
        /// Incremented atomically so that instances created on different threads still get distinct
        /// format keys.
        /// </summary>
        private static int _formatKeyCounter;

        /// <summary>
        /// Source of model groups and their files, for name checks and reordering.
        /// </summary>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        /// <summary>
        /// The 3D workspace whose objects and grids are selected and highlighted.
        /// </summary>
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        /// <summary>
        /// Supplies the items shown and performs moves, drops and removals.
        /// </summary>
        [Import]
        public ModelList ModelList { private get; set; }

        [Import]
        public ModelRelocation ModelRelocation { private get; set; }

        /// <summary>
        /// Its mouse-up event cancels pending removals.
        /// </summary>
        [Import]
        public MainWindow MainWindow { private get; set; }
    }
}
