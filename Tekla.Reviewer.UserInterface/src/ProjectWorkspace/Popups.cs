/*
 * Shows a properties popup for the object under the pointer, opened by releasing the right mouse
 * button or by a touch press-and-hold. For touch, TouchDown starts tracking one finger and arms a
 * 250 ms manipulator timeout. Drifting more than TapThreshold or lifting a touch cancels it. The
 * first Timeout adds an adorner and arms a further 750 ms timeout, and the second opens the popup.
 * PickDataContext decides what the popup shows and, as a side effect, selects or highlights the
 * hit object. The startTouchPoint field serves as the tracking flag and also makes hit testing use
 * the tracked touch instead of the mouse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.ViewModel.Measurements;
using Tekla.BIM.Toolkit;

using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    [Export(typeof(IBehavior))]
    class Popups : Behavior
    {
        /// <summary>
        /// Largest distance, in the units of TouchPoint.Position, that the tracked finger may move
        /// from where it went down before press-and-hold is canceled.
        /// </summary>
        private const double TapThreshold = 10;
        /// <summary>
        /// Delay before the press-and-hold adorner appears.
        /// </summary>
        private const double PressAndHoldTimeoutInMilliseconds = 250;
        /// <summary>
        /// Further delay after the adorner appears before the popup opens, so a full hold lasts 250
        /// + 750 = 1000 ms.
        /// </summary>
        private const double TapAndHoldTimeoutInMilliseconds = 750;

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }
        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { private get; set; }
        [Import(typeof(IDocumentIndicators))]
        public IDocumentIndicators DocumentIndicators { private get; set; }
        [Import(typeof(INoteIndicators))]
        public INoteIndicators NoteIndicators { private get; set; }
        [Import(typeof(IRedlineMarkups))]
        public IRedlineMarkups RedlineMarkups { private get; set; }
        [Import(typeof(IMeasurements))]
        public IMeasurements Measurements { private get; set; }

        /// <summary>
        /// The open popup, or null; ShowPopup hides any earlier one first, so at most one is open.
        /// </summary>
        private PropertiesPopup popup;

        /// <summary>
        /// Non-null while a press-and-hold is tracked; PickDataContext then hit-tests by this
        /// touch's identifier rather than by the mouse.
        /// </summary>
        private TouchPoint startTouchPoint;
        /// <summary>
        /// Handle of the pending manipulator timeout; disposing it cancels the timeout.
        /// </summary>
        private IDisposable timeout;
        /// <summary>
        /// Non-null once the first timeout has fired, which is how Timeout tells its first firing
        /// from its second.
        /// </summary>
        private PressAndHoldAdorner pressAndHoldAdorner;
        private AdornerLayer pressAndHoldAdornerLayer;
        private UIElement pressAndHoldAdornerContainer;

        public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            // Any mouse press closes the open popup, and the release of a right click then opens a
            // new one.
            HidePopup(workspace);
            return Response.Continue();
        }

        public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            if (button == MouseButtons.Right)
            {
                ShowPopup(workspace, position);
            }

            return Response.Continue();
        }

        public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            if (popup != null)
            {
                HidePopup(workspace);
            }

            // A second finger going down cancels the tracked press-and-hold instead of starting
            // another.
            if (IsTracking)
            {
                StopTracking();
            }
            else
            {
                StartTracking(workspace, touchPoint);
            }

            return Response.Continue();
        }

        public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
        {
            if (IsTracking)
            {
                // Only the tracked finger counts; LastOrDefault takes its latest reported
                // position.
                var moved = touchPoints.LastOrDefault(p => p.Identifier == startTouchPoint.Identifier);
                if (moved != null)
                {
                    var distance = (startTouchPoint.Position - moved.Position).Length;
                    // Example: a start at (0,0) and a move to (6,8) is a distance of exactly 10,
                    // so tracking goes on; a move to (6,9) is about 10.8, so it stops.
                    if (distance > TapThreshold)
                    {
                        StopTracking();
                    }
                }
            }
            
            return Response.Continue();
        }

        public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
        {
            // Lifting any touch ends tracking, even before either timeout fires.
            StopTracking();
            return Response.Continue();
        }

        public override Response Timeout(IWorkspace workspace, object target)
        {
            // Timeouts set by other behaviors are passed through untouched.
            if (target == this)
            {
                // First firing, after 250 ms: show the adorner at the start point and arm the
                // second timeout.
                if (pressAndHoldAdorner == null)
                {
                    pressAndHoldAdorner = new PressAndHoldAdorner(pressAndHoldAdornerContainer, startTouchPoint.Position);

                    // The handle is replaced so that StopTracking cancels this second timeout.
                    timeout = workspace.Manipulator.Timeout(this, TimeSpan.FromMilliseconds(TapAndHoldTimeoutInMilliseconds));
                    pressAndHoldAdornerLayer.Add(pressAndHoldAdorner);
                }
                else
                {
                    // Second firing: the popup is shown before StopTracking clears
                    // startTouchPoint, because PickDataContext still needs it to hit-test by the
                    // touch.
                    ShowPopup(workspace, startTouchPoint.Position.AsVector2((Visual)workspace.Manipulator.Visual));
                    StopTracking();
                }
            }

            return Response.Continue();
        }

        protected override void OnUninstalled(IWorkspace workspace)
        {
            // Cancels any pending timeout and removes the adorner when the behavior is
            // uninstalled.
            StopTracking();
        }

        private bool IsTracking
        {
            get { return startTouchPoint != null; }
        }

        private void StartTracking(IWorkspace workspace, TouchPoint touchPoint)
        {
            startTouchPoint = touchPoint;
            timeout = workspace.Manipulator.Timeout(this, TimeSpan.FromMilliseconds(PressAndHoldTimeoutInMilliseconds));

            // The manipulator visual is taken to be a Window, and its content hosts the adorner;
            // if the content is null, the layer from an earlier gesture is kept.
            pressAndHoldAdornerContainer = (UIElement)((Window)workspace.Manipulator.Visual).Content;
            if (pressAndHoldAdornerContainer != null)
            {
                pressAndHoldAdornerLayer = AdornerLayer.GetAdornerLayer(pressAndHoldAdornerContainer);
            }
        }

        private void StopTracking()
        {
            if (timeout != null)
            {
                timeout.Dispose();
                timeout = null;
            }
            if (pressAndHoldAdorner != null)
            {
                pressAndHoldAdornerLayer.Remove(pressAndHoldAdorner);
                pressAndHoldAdorner = null;
            }

            startTouchPoint = null;
        }

        private void HidePopup(IWorkspace workspace)
        {
            if (popup != null)
            {
                popup.Hide();

                // A grid popup has its grid highlighted by PickDataContext, so closing it clears
                // that highlight.
                if (popup.DataContext is IGrid)
                {
                    workspace.Grids.UnhighlightAll();
                }

                popup = null;
            }
        }

        private void ShowPopup(IWorkspace workspace, Vector2 position)
        {
            HidePopup(workspace);

            // If nothing recognized lies under the pointer, no popup opens.
            var dataContext = PickDataContext(workspace, position);
            if (dataContext != null)
            {
                this.popup = new PropertiesPopup
                {
                    DataContext = dataContext,
                    Placement = PlacementMode.Custom,
                    PlacementTarget = workspace.Manipulator.Visual,
                    CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
                    {
                        // Example: with position (400,300) and a popup 200 wide, the point becomes
                        // (300,300) before the offset is added.
                        var popupPosition = position.AsPoint();

                        //Center above cursor
                        popupPosition.Offset(-popupSize.Width / 2, 0);
                        popupPosition.Offset(offset.X, offset.Y);

                        return new CustomPopupPlacement[] 
                        {
                            new CustomPopupPlacement(popupPosition, PopupPrimaryAxis.None)
                        };
                    }
                };

                popup.Show();
            }
        }

        private object PickDataContext(IWorkspace workspace, Vector2 position)
        {
            // Mouse input has no tracked touch, so the object under the mouse is used.
            var sender = startTouchPoint == null ? workspace.Manipulator.ObjectUnderMouse : workspace.Manipulator.GetObjectUnderTouch(startTouchPoint.Identifier);

            // The casts are checked in priority order: clip plane, grid, markup, rebar, then
            // reference object.
            var referenceObject = sender as ReferenceObject;
            var rebarGeometry = sender as RebarGeometry;
            var markup = sender as IMarkup;
            var clipPlane = sender as IClipPlane;
            var grid = sender as IGrid;

            if (clipPlane != null)
            {
                // Selection is replaced only when the hit item is not already selected, so
                // clicking one item of a multi-selection keeps the whole selection.
                if (!workspace.ClipPlanes.IsSelected(clipPlane))
                {
                    workspace.ClipPlanes.ReplaceSelected(new[] { clipPlane });
                }

                return clipPlane;
            }
            
            if (grid != null)
            {
                // Grids are highlighted rather than selected, and the highlight replaces any other
                // grid's.
                workspace.Grids.ReplaceHighlighted(new[] { grid });
                // Records where on the grid geometry the popup was opened, using the same
                // mouse-or-touch choice as the hit test.
                grid.LastPopupOpenPosition = (startTouchPoint == null ? workspace.Manipulator.GridGeometryUnderMouse : workspace.Manipulator.GetGridGeometryUnderTouch(startTouchPoint.Identifier)).Point;

                return grid;
            }

            if (markup != null)
            {
                if (!workspace.Markups.IsSelected(markup))
                {
                    workspace.Markups.ReplaceSelected(new[] { markup });
                }

                // Issue, document and note popups cover every selected markup, while redline and
                // measurement popups cover only the hit one; a markup matching none falls through
                // to the rebar and reference checks.
                var issue = IssueIndicators.GetIssue(markup);
                if (issue != null)
                {
                    return IssueIndicators.GetPrimitives(workspace.Markups.Selected);
                }

                // Only the hit markup is tested to see whether it is a document indicator, and the
                // whole selection is then passed.
                var documents = DocumentIndicators.GetPrimitives(new[] { markup });
                if (documents.Any())
                {
                    return DocumentIndicators.GetPrimitives(workspace.Markups.Selected);
                }
                
                var notes = NoteIndicators.GetPrimitives(new[] { markup });
                if (notes.Any())
                {
                    return NoteIndicators.GetPrimitives(workspace.Markups.Selected);
                }

                var redline = RedlineMarkups.GetRedline(markup);
                if (redline != null)
                {
                    return redline;
                }

                var measurement = Measurements.GetMeasurement(markup);
                if (measurement != null)
                {
                    return measurement;
                }
            }
            
            if (rebarGeometry != null)
            {
                // A rebar is selected through its owning reference object.
                if (!workspace.Objects.IsSelected(rebarGeometry.ReferenceObject))
                {
                    workspace.Objects.ReplaceSelected(new[] { rebarGeometry.ReferenceObject });
                }

                // Select is deferred, so ModelParts.GetPart runs when the popup enumerates the
                // result, not here.
                return workspace.Objects.Selected.Select(item => this.ModelParts.GetPart(item));
            }
            
            if (referenceObject != null)
            {
                if (!workspace.Objects.IsSelected(referenceObject))
                {
                    workspace.Objects.ReplaceSelected(new[] { referenceObject });
                }

                return workspace.Objects.Selected.Select(item => this.ModelParts.GetPart(item));
            }

            return null;
        }
    }
}
