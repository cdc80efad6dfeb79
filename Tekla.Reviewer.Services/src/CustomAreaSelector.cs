/*
 * Tracks a rubber-band area selection in a viewport. At the start of a drag it snapshots the
 * current selection, clears highlights and raises change notifications for OriginalSelection and
 * IsAreaSelecting. Private helpers normalize the dragged rectangle into clipping planes and pick
 * reference objects or markup entities, choosing orthogonal or perspective calls from the camera's
 * projection type. A rectangle outline is built as view-space segments, shown as temporary
 * graphics in the viewport content and removed again by DetachMarkup. All viewport access goes
 * through the context given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Interactor;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services
{
    /// <summary>
    /// State kept between calls is the drag start position, the selection snapshot and the outline
    /// entity currently on screen.
    /// </summary>
    internal class CustomAreaSelector : ICommandCustomAreaSelectorEvents, INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A set, so items repeated in the viewport's selection are stored once.
        /// </summary>
        private readonly HashSet<ISelectableItem> _originalSelection = new HashSet<ISelectableItem>();

        /// <summary>
        /// Null whenever no outline is attached; DetachMarkup relies on this to decide whether
        /// anything needs removing.
        /// </summary>
        private MarkupEntity _markupEntity;

        private Vector2 _lastPosition;

        public CustomAreaSelector(IViewportContext viewportContext)
        {
            IsAreaSelecting = false;

            // Both the context and its Content must be non-null, or construction fails with a
            // NullReferenceException that carries the checked name.
            if (viewportContext == null)
                throw new NullReferenceException("viewportContext");

            if (viewportContext.Content == null)
                throw new NullReferenceException("ViewportContent");

            ViewportContext = viewportContext;
        }

        public void OnStartAreaSelection(IInteractorCamera interactorCamera, Vector2 cursorStartPosition,
            Vector2 viewSize)
        {
            IsAreaSelecting = true;

            // Kept only here, for the whole drag.
            _lastPosition = cursorStartPosition;

            // Cleared before the union so that items from an earlier drag do not remain in the
            // snapshot.
            _originalSelection.Clear();
            _originalSelection.UnionWith(ViewportContext.SelectedItems);
            ViewportContext.HighlightedItems.Clear();

            // Raised before the IsAreaSelecting notification, so a listener reacting to the flag
            // can already read the new snapshot.
            PropertyChanged.Raise(this, "OriginalSelection");

            PropertyChanged.Raise(this, "IsAreaSelecting");
        }

        private static double CalculateBoxArea(Vector2 start, Vector2 end)
        {
            // Abs makes drag direction irrelevant: start (10,5) and end (4,9) give 6 * 4 = 24.
            var width = Math.Abs(start.X - end.X);
            var height = Math.Abs(start.Y - end.Y);

            return width*height;
        }

        private static IEnumerable<DynamicClippingPlane> CreateClippingPlanes
            (IInteractorCamera interactorCamera, Vector2 viewSize, Vector2 startPosition, Vector2 endPosition)
        {
            // Normalizes the corners to minimum and maximum: start (50,20) and end (10,40) give
            // first (10,20) and second (50,40).
            var first = new Vector2(Math.Min(startPosition.X, endPosition.X), Math.Min(startPosition.Y, endPosition.Y));
            var second = new Vector2(Math.Max(startPosition.X, endPosition.X), Math.Max(startPosition.Y, endPosition.Y));

            // Skip areas that are too small in either direction
            if (second.X - first.X < .1 || second.Y - first.Y < .1)
                return Enumerable.Empty<DynamicClippingPlane>();

            // Orthogonal planes depend on the view scale, perspective planes on the view angle.
            if (interactorCamera.ProjectionType == ProjectionType.Orthogonal)
            {
                return ClippingPlanesFactory.CreateOrthogonal(
                    interactorCamera.CameraLocation,
                    interactorCamera.CameraDirection,
                    interactorCamera.CameraUpVector,
                    viewSize,
                    interactorCamera.CameraViewScale,
                    first,
                    second);
            }
            return ClippingPlanesFactory.CreatePerspective(
                interactorCamera.CameraLocation,
                interactorCamera.CameraDirection,
                interactorCamera.CameraUpVector,
                viewSize,
                interactorCamera.CameraViewAngle,
                first,
                second);
        }

        private IEnumerable<ReferenceObject> AreaSelectReferenceObjects(IInteractorCamera interactorCamera,
            Vector2 viewSize, bool totallyInside, IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            // The totallyInside flag is passed through unchanged; the two model calls order their
            // arguments differently, and only the perspective call takes the view size.
            if (interactorCamera.ProjectionType == ProjectionType.Orthogonal)
            {
                return ViewportContent.Model.ReferenceObjectPickOrthogonal(
                    interactorCamera.CameraLocation,
                    interactorCamera.CameraDirection,
                    interactorCamera.CameraUpVector,
                    totallyInside,
                    interactorCamera.CameraViewScale,
                    clippingPlanes
                    );
            }

            return ViewportContent.Model.ReferenceObjectPickPerspective(
                interactorCamera.CameraLocation,
                interactorCamera.CameraDirection,
                interactorCamera.CameraUpVector,
                totallyInside,
                viewSize,
                interactorCamera.CameraViewAngle,
                clippingPlanes);
        }

        private IEnumerable<MarkupEntity> AreaSelectMarkupEntitys(IInteractorCamera interactorCamera,
            Vector2 viewSize, bool totallyInside, IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            // Argument order differs from the reference object picks: scale or angle comes before
            // view size, then totallyInside.
            if (interactorCamera.ProjectionType == ProjectionType.Orthogonal)
            {
                return ViewportContent.Model.MarkupEntityPickOrthogonal(
                    interactorCamera.CameraLocation,
                    interactorCamera.CameraDirection,
                    interactorCamera.CameraUpVector,
                    interactorCamera.CameraViewScale,
                    viewSize,
                    totallyInside,
                    clippingPlanes
                    );
            }

            return ViewportContent.Model.MarkupEntityPickPerspective(
                interactorCamera.CameraLocation,
                interactorCamera.CameraDirection,
                interactorCamera.CameraUpVector,
                interactorCamera.CameraViewAngle,
                viewSize,
                totallyInside,
                clippingPlanes);
        }

        /// <summary>
        /// Creates box from start to end point. In that order!
        /// </summary>
        /// <param name="start">Start point.</param>
        /// <param name="end">End point.</param>
        /// <returns>List of segments.</returns>
        private static IEnumerable<Segment2> CreateBox(Vector2 start, Vector2 end)
        {
            // Walks the corners start, (start.X, end.Y), end, (end.X, start.Y) and back to start.
            // Edges shorter than 0.1 are left out: start (0,0) and end (5,0) yield two overlapping
            // segments, and equal points yield an empty list.
            var list = new List<Segment2>();

            var first = new Vector2(start.X, end.Y);
            var second = new Vector2(end.X, start.Y);

            // Build boundary box from its four edges, skipping degenerate ones
            if ((start - first).Length >= .1)
                list.Add(new Segment2(start, first));
            if ((first - end).Length >= .1)
                list.Add(new Segment2(first, end));
            if ((end - second).Length >= .1)
                list.Add(new Segment2(end, second));
            if ((second - start).Length >= .1)
                list.Add(new Segment2(second, start));

            return list;
        }

        private void AttachMarkup (IInteractorCamera interactorCamera, Vector2 startPosition,
            Vector2 currentPosition,
            Vector2 viewSize)
        {
            // Moves the origin to the view centre: view size (800,600) and cursor (500,100) give
            // (100,-200).
            var position1 = startPosition - viewSize/2;
            var position2 = currentPosition - viewSize/2;

            if (interactorCamera.ProjectionType == ProjectionType.Orthogonal)
            {
                // Flips Y so that screen-down becomes negative: (100,-200) becomes (100,200).
                position1.Y *= -1;
                position2.Y *= -1;

                var list = CreateBox(position1, position2);

                // The field keeps the entity that is later added, so DetachMarkup can remove this
                // same instance.
                _markupEntity = new OrthogonalViewDependentMarkupEntity
                    (interactorCamera.CameraViewScale, interactorCamera.CameraLocation,
                    interactorCamera.CameraDirection, interactorCamera.CameraUpVector);
                
                ((OrthogonalViewDependentMarkupEntity)_markupEntity).AddViewSegments2(list,
                    default(MarkupMaterialType));
            }
            else
            {
                double height1;
                double width1;
                // For a perspective view, pixel offsets from the centre are turned into angles
                // using the camera's view angle.
                ConvertCoordinatesToDegrees(
                    (int) viewSize.X, // Width
                    (int) viewSize.Y, // Height
                    interactorCamera.CameraViewAngle,
                    position1.X,
                    position1.Y,
                    out height1,
                    out width1);

                double height2;
                double width2;
                ConvertCoordinatesToDegrees(
                    (int) viewSize.X, // Width
                    (int) viewSize.Y, // Height
                    interactorCamera.CameraViewAngle,
                    position2.X,
                    position2.Y,
                    out height2,
                    out width2);
                
                // ConvertCoordinatesToDegrees writes the X-based angle into height1 and the
                // Y-based angle into width1, so each vector here is (x angle, -y angle); Y is
                // negated just as in the orthogonal branch.
                position1 = new Vector2(height1, -width1);
                position2 = new Vector2(height2, -width2);
                var list = CreateBox(position1, position2);

                _markupEntity = new PerspectiveViewDependentMarkupEntity
                    (interactorCamera.CameraViewAngle, interactorCamera.CameraLocation,
                    interactorCamera.CameraDirection, interactorCamera.CameraUpVector);
                
                ((PerspectiveViewDependentMarkupEntity)_markupEntity).
                    AddViewSegments2(list, default(MarkupMaterialType));
            }

            // Adds the outline to the viewport content as temporary graphics.
            ViewportContent.AddTemporaryGraphics(_markupEntity);
        }

        private void DetachMarkup()
        {
            // Does nothing when no outline is attached; otherwise removes it and resets the field.
            if (_markupEntity != null)
            {
                ViewportContent.RemoveTemporaryGraphics(_markupEntity);
                _markupEntity = null;
            }
        }

        /// <summary>
        /// The full angle spans the larger view dimension, and the smaller dimension gets a
        /// proportionally reduced angle. With width 800, height 600, angle 60, x 100 and y -200: ax
        /// = 100/800 * 60 = 7.5, the angle becomes 45, and ay = -200/600 * 45 = -15.
        /// </summary>
        private static void ConvertCoordinatesToDegrees(int width, int height, double angle, double x, double y, out double ax, out double ay)
        {
            if (width > height)
            {
                ax = (x / width) * angle;
                angle *= ((double)height / (double)width);
                ay = (y / height) * angle;
            }
            else
            {
                ay = (y / height) * angle;
                angle *= ((double)width / (double)height);
                ax = (x / width) * angle;
            }
        }

        /// <summary>
        /// Assigned only in the constructor, after the null checks.
        /// </summary>
        private IViewportContext ViewportContext { get; set; }

        private IViewportContent ViewportContent
        {
            // Read from the context on each access rather than cached.
            get { return ViewportContext.Content; }
        }

        public IEnumerable<ISelectableItem> OriginalSelection
        {
            // Returns the live set, so callers see later snapshots as the set is refilled.
            get { return _originalSelection; }
        }

        /// <summary>
        /// Set false by the constructor and true by OnStartAreaSelection.
        /// </summary>
        public bool IsAreaSelecting { get; private set; }
    }
}
