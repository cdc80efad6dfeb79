/*
 * A WPF control wraps a templated list of model parts and groups and links mouse and keyboard
 * input on it to the 3D workspace's highlight and selection. OnApplyTemplate finds the template's
 * list view and wires its handlers. Hovering a row highlights that row's reference objects, and
 * leaving the list clears the highlight. A click, or releasing Up or Down, goes to SelectEntity,
 * which replaces, toggles or extends the workspace selection. The activation command expands or
 * collapses groups and opens the item in the right panel. EntityList and Workspace are imported
 * through MEF and must be set before the template is applied, since the handlers and subscriptions
 * use them.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.UserInterface.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Entities;
using Tekla.WPF.Composition;
using Tekla.WPF;
using EntityList = Tekla.Reviewer.ViewModel.Entities.EntityList;
using System.Collections.Generic;

namespace Tekla.Reviewer.UserInterface.Entities
{
    [Export(typeof(EntityListView))]
    internal class EntityListView: Control
    {
        /// <summary>
        /// Anchor row for Shift range selection, with -1 meaning no anchor. Only plain and Control
        /// selections set it. Example: click row 2, then Shift+click row 5, and rows 2 to 5 are
        /// selected; a further Shift+click on row 0 selects rows 0 to 2.
        /// </summary>
        private int lastClickIndex = -1;
        static EntityListView()
        {
            // Makes WPF look up the default style keyed by this type, which supplies the template
            // holding PART_ListView.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EntityListView), new FrameworkPropertyMetadata(typeof(EntityListView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without a ListView named PART_ListView in the template, none of the handlers below
            // are wired.
            ListView listView = Template.FindName("PART_ListView", this) as ListView;
            if (listView != null)
            {
                listView.MouseLeftButtonUp += (s, e) => SelectEntity(e, listView);
                listView.KeyUp += (s, e) =>
                {
                    if (e.Key == Key.Up || e.Key == Key.Down)
                        SelectEntity(e, listView);
                };
                listView.MouseRightButtonUp += (s, e) =>
                {
                };

                listView.MouseMove += (s, e) =>
                    {
                        // Both lookups walk up from the element under the pointer to its
                        // ListViewItem and read its data context as the given type.
                        ModelPart part = e.OriginalSource.FindParentDataContext<ListViewItem, ModelPart>();
                        EntityGroup group = e.OriginalSource.FindParentDataContext<ListViewItem, EntityGroup>();
                        // A part row takes precedence; a group row highlights the objects of all
                        // its parts. Over neither, the current highlight stays as it is.
                        if (part != null)
                        {
                            ((IVisualState<ReferenceObject>)Workspace.Objects).ReplaceHighlighted(part.ReferenceObjects);
                            return;
                        }
                        if(group != null)
                        {
                            ((IVisualState<ReferenceObject>)Workspace.Objects).ReplaceHighlighted(group.Parts.SelectMany(i => i.ReferenceObjects));
                            return;
                        }
                    };

                // MouseMove only ever replaces the highlight, so this is what clears it once the
                // pointer leaves the list.
                listView.MouseLeave += (s, e) => ((IVisualState<ReferenceObject>)Workspace.Objects).UnhighlightAll();
                EntityList.ScrollIntoView += (s, e) => listView.ScrollIntoView(e.Value);
                EntityList.ScrollGroupIntoView += (s, e) => listView.ScrollIntoView(e.Value);

                // The list builds its rows only while it is shown (the Objects tab is selected).
                IsVisibleChanged += (s, e) => EntityList.IsViewVisible = IsVisible;
                // IsVisibleChanged reports only later changes, so the current visibility is pushed
                // once here.
                EntityList.IsViewVisible = IsVisible;

                HasInvokedPopup = false;
            }
        }        

        /// <summary>
        /// Works in two passes: the first collects reference objects for the clicked row or Shift
        /// range, the second applies them to the workspace by modifier keys.
        /// </summary>
        private void SelectEntity(InputEventArgs inputEventArgs, ListView listView)
        {
            var inputItem = inputEventArgs.OriginalSource.FindParent<ListViewItem>();
            ModelPart inputPart = inputItem.GetDataContext() as ModelPart;
            EntityGroup inputGroup = inputItem.GetDataContext() as EntityGroup;
            // -1 when the event did not come from a row; Shift ranges are then skipped.
            int inputIndex = inputItem != null ? listView.ItemContainerGenerator.IndexFromContainer(inputItem) : -1;
            var selectedReferenceObjects = new List<ReferenceObject>();

            // Alt or other modifier combinations match no case in either switch, so the selection
            // is left unchanged.
            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.None:
                case ModifierKeys.Control:
                    {
                        if (inputPart != null)
                            selectedReferenceObjects.AddRange(inputPart.ReferenceObjects);
                        else if (inputGroup != null)
                            selectedReferenceObjects.AddRange(inputGroup.Parts.SelectMany(i => i.ReferenceObjects));
                    }
                    break;
                case ModifierKeys.Shift:
                case ModifierKeys.Control | ModifierKeys.Shift:
                    {
                        // A range needs both a clicked row and an anchor. The anchor is checked
                        // against Items.Count in case the list has shrunk since it was recorded.
                        // Both ends are included, and a group in the range adds all its parts.
                        if (inputIndex > -1 && lastClickIndex > -1)
                        {
                            if (lastClickIndex < listView.Items.Count)
                            {
                                int lower = System.Math.Min(inputIndex, lastClickIndex);
                                int upper = System.Math.Max(inputIndex, lastClickIndex);
                                for (int currentIndex = lower; currentIndex <= upper; currentIndex++)
                                {
                                    ModelPart p = listView.Items[currentIndex] as ModelPart;
                                    EntityGroup g = listView.Items[currentIndex] as EntityGroup;
                                    if (p != null)
                                        selectedReferenceObjects.AddRange(p.ReferenceObjects);
                                    else if (g != null)
                                        selectedReferenceObjects.AddRange(g.Parts.SelectMany(mp => mp.ReferenceObjects));
                                }
                            }
                        }
                        break;
                    }
            }
            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.None:
                    ((IVisualState<ReferenceObject>)Workspace.Objects).ReplaceSelected(selectedReferenceObjects);
                    lastClickIndex = inputIndex;
                    break;
                // Shift variants keep the anchor, so repeated Shift+clicks all pivot around the
                // same row.
                case ModifierKeys.Shift:
                    ((IVisualState<ReferenceObject>)Workspace.Objects).ReplaceSelected(selectedReferenceObjects);
                    break;
                case ModifierKeys.Control:
                    ((IVisualState<ReferenceObject>)Workspace.Objects).ToggleSelected(selectedReferenceObjects);
                    lastClickIndex = inputIndex;
                    break;
                case ModifierKeys.Control | ModifierKeys.Shift:
                    ((IVisualState<ReferenceObject>)Workspace.Objects).Select(selectedReferenceObjects);
                    break;
            }
        }

        /// <summary>
        /// Only ListViewItem arguments with content are handled. A group is toggled and also opened
        /// in the right panel; a part is only opened.
        /// </summary>
        [CommandHandler("ActivateEntityListViewItem", typeof(object))]
        public void ActivateEntityListViewItem(object item)
        {
            ListViewItem listItem = item as ListViewItem;
            if (listItem == null)
                return;
            object content = listItem.Content;
            if (content == null)
                return;
            if (content is EntityGroup)
            {
                EntityGroup group = content as EntityGroup;
                EntityList.ToggleGroupExpandedState(group);
            }
            RightPanel.OpenItem(content);
        }

        [Import(typeof(EntityList))]
        public EntityList EntityList { get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

        [Import(typeof(RightPanel))]
        internal RightPanel RightPanel { get; set; }

        /// <summary>
        /// Reset to false whenever a template with a list view is applied.
        /// </summary>
        public bool HasInvokedPopup { get; private set; }
    }
}
