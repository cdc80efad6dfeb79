/*
 * Handles keyboard, mouse and touch input in the 3D model view on top of the base Behavior. A key
 * press, mouse button press, wheel turn or touch stops a running slide show before base handling.
 * A double-click, or two quick taps close together, acts on the object under the pointer. A markup
 * opens its document files or notes in the right panel, moves the camera to its redline, or zooms
 * to an issue's parts. A reference object is selected and then either aligned to or zoomed to and
 * shown in the object list. Empty space zooms to the whole world area.
 */
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Entities;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Snapshots;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    using Tekla.Reviewer.Primitives;

    [Export(typeof(IBehavior))]
    class ModelViewBehavior : Behavior
    {
        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators { private get; set; }
        
        [Import(typeof(INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }

        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        [Import(typeof(EntityList))]
        public EntityList EntityList { private get; set; }

        [Import(typeof(ViewManagement))]
        public ViewManagement ViewManagement { private get; set; }

        [Import(typeof(IssueList))]
        public IssueList IssueList { private get; set; }

        public override Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
        {
            ViewManagement.StopSlideShow();
            return base.KeyDown(workspace, key, modifierKeys);
        }

        public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            ViewManagement.StopSlideShow();
            return base.MouseButtonDown(workspace, position, button, mouseButtons, modifierKeys);
        }

        public override Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            // Only one of these casts is acted on. The branches are tried in order: markup, grid,
            // reference object, rebar geometry.
            var gObject = workspace.Manipulator.ObjectUnderMouse;
            var markup = gObject as IMarkup;
            var grid = gObject as IGrid;
            var referenceObject = gObject as ReferenceObject;
            var rebarGeometry = gObject as RebarGeometry;

            // ActivateItems runs only on a left double-click. When it returns false, the later
            // branches are tried against the same object.
            if (markup != null && button == MouseButtons.Left && ActivateItems(workspace, markup))
            {
                return Response.Continue();
            }
            else if (grid != null && button == MouseButtons.Left)
            {
                // Aligns a camera to the grid geometry under the mouse, zooms that camera to the
                // grid's bounding box, and animates there over one second.
                var grid_cameraAlignedToGeometry = workspace.GetCameraAlignedToGeometry(workspace.Manipulator.GridGeometryUnderMouse, null);
                var grid_cameraZoomedTo = workspace.GetCameraZoomTo(grid.BoundingBox, grid_cameraAlignedToGeometry);
                workspace.Manipulator.AnimateCamera(grid_cameraZoomedTo, TimeSpan.FromSeconds(1.0d));
                return Response.Continue();
            }
            else if (referenceObject != null)
            {
                // The object is selected for any button. What follows depends on the button and on
                // the live Keyboard.Modifiers, not on the modifierKeys argument.
                workspace.Objects.Select(new[] { referenceObject });

                // Left with Alt, or middle with no modifiers, aligns the camera to the picked
                // geometry and returns Break. A plain left double-click zooms to the object and
                // lists it. Any other combination only selects.
                if (button == MouseButtons.Left && Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                    button == MouseButtons.Middle && Keyboard.Modifiers == ModifierKeys.None)
                {
                    workspace.AlignCameraToGeometry(workspace.Manipulator.GeometryUnderMouse);
                    return Response.Break();
                }
                else if (button == MouseButtons.Left && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ActivateReferenceObject(workspace, referenceObject);
                }
            }
            else if (rebarGeometry != null)
            {
                // Rebar geometry is handled like a reference object but acts on the reference
                // object it belongs to.
                workspace.Objects.Select(new[] { rebarGeometry.ReferenceObject });

                if (button == MouseButtons.Left && Keyboard.Modifiers.HasFlag(ModifierKeys.Alt) ||
                    button == MouseButtons.Middle && Keyboard.Modifiers == ModifierKeys.None)
                {
                    workspace.AlignCameraToGeometry(workspace.Manipulator.GeometryUnderMouse);
                    return Response.Break();
                }
                else if (button == MouseButtons.Left && Keyboard.Modifiers == ModifierKeys.None)
                {
                    ActivateReferenceObject(workspace, rebarGeometry.ReferenceObject);
                }
            }
            else
            {
                // Reached when none of the handled kinds is under the pointer.
                workspace.ZoomToWorldArea();
            }

            return Response.Continue();
        }

        public override Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
        {
            ViewManagement.StopSlideShow();
            return base.MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta);
        }

        /// <summary>
        /// Position, device and time of the last tap that did not complete a double tap, used by
        /// TouchDown to recognise the next one.
        /// </summary>
        private Vector2 lastTouchPosition = new Vector2();
        private int lastActivatedTouchDeviceId;
        private int lastTickCount = 0;
        public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            ViewManagement.StopSlideShow();

            var tickCountDelta = Environment.TickCount - lastTickCount;
            var position = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);

            // A double tap needs the same touch identifier within 800 ms and at most 15 units from
            // the previous tap. For example, a tap at (100,100) followed 500 ms later by one at
            // (110,108) is 12.8 away and counts.
            if (lastActivatedTouchDeviceId == touchPoint.Identifier && tickCountDelta <= 800)
            {
                if ((position - lastTouchPosition).Length <= 15)
                {
                    // Mirrors the double-click handling, but without the grid and rebar cases or
                    // any button checks.
                    var gObject = workspace.Manipulator.GetObjectUnderTouch(touchPoint.Identifier);
                    var markup = gObject as IMarkup;
                    var referenceObject = gObject as ReferenceObject;
                    
                    if (markup != null && ActivateItems(workspace, markup))
                    {
                        return Response.Continue();
                    }
                    else if (referenceObject != null)
                    {
                        workspace.Objects.Select(new[] { referenceObject });

                        // With Alt held, the camera aligns and the method ends with Break.
                        // Otherwise the object is zoomed to and listed, returning Continue.
                        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                        {
                            var geometry = workspace.Manipulator.GetGeometryUnderTouch(touchPoint.Identifier);
                            workspace.AlignCameraToGeometry(geometry);
                        }
                        else
                        {
                            ActivateReferenceObject(workspace, referenceObject);
                            return Response.Continue();
                        }
                    }
                    else
                    {
                        workspace.ZoomToWorldArea();
                    }
                    return Response.Break();
                }
            }

            // Reached only when this tap is not the second of a pair. It becomes the reference tap
            // for the next check.
            lastActivatedTouchDeviceId = touchPoint.Identifier;
            lastTouchPosition = position;
            lastTickCount = Environment.TickCount;
            
            return base.TouchDown(workspace, touchPoint);
        }

        /// <summary>
        /// Zooms to the object, scrolls the entity list to it, and switches the right panel to the
        /// objects view.
        /// </summary>
        private void ActivateReferenceObject(IWorkspace workspace, ReferenceObject referenceObject)
        {
            workspace.ZoomTo(referenceObject);
            EntityList.ScrollIntoListView(referenceObject);
            RightPanel.ActivateObjectsView();
        }

        private void ActivateGrid(IWorkspace workspace, IGrid grid)
        {
            workspace.ZoomTo(grid);
        }

        /// <summary>
        /// Tries the markup's meanings in a fixed order (document files, notes, redline, issue) and
        /// stops at the first match with true. False means the markup matched none of them.
        /// </summary>
        private bool ActivateItems(IWorkspace workspace, IMarkup markup)
        {
            // Selecting first matters: the detection checks use only this markup, but the opening
            // loops below open items for every selected markup.
            workspace.Markups.Select(new[] { markup });

            var documentFiles = DocumentIndicators.GetPrimitives(new[] { markup });

            if (documentFiles.Any())
            {
                foreach (var documentFile in DocumentIndicators.GetPrimitives(workspace.Markups.Selected))
                {
                    RightPanel.OpenItem(documentFile);
                }
                return true;
            }

            var notes = NoteIndicators.GetPrimitives(new[] { markup });

            if (notes.Any())
            {
                foreach (var note in NoteIndicators.GetPrimitives(workspace.Markups.Selected))
                {
                    RightPanel.OpenItem(note);
                }
                return true;
            }

            var redline = RedlineMarkups.GetRedline(markup);

            if (redline != null)
            {
                // A redline only moves the camera to its stored view, over half a second.
                workspace.Manipulator.AnimateCamera(redline.Camera, TimeSpan.FromSeconds(0.5d));
                return true;
            }

            var issue = IssueIndicators.GetIssue(markup);

            if (issue != null)
            {
                // Zooms to the reference objects of every model part linked to the issue's
                // entities, then shows the issue in the conflicts list.
                workspace.ZoomTo(issue.Entities.SelectMany(id => ModelParts.GetParts(id)).Select(part => part.ReferenceObject));

                RightPanel.ActivateConflictsView();
                IssueList.ScrollIntoListView(issue);
                return true;
            }

            return false;
        }
    }
}
