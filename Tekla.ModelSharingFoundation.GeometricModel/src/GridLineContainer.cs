/*
 * Keeps a two-way map between grid line objects and the integer instance ids an interop geometric
 * model assigns, and mirrors adds, removals, state changes and disposal into one interop grid line
 * container. The constructor creates that container and keeps its id for every later per-line
 * call. AddGridLines and RemoveGridLines update both dictionaries and then have the view recompute
 * its grid-line bounding box. Hit testing turns a pixel into a world ray, orthogonal or
 * perspective. It measures the shortest segment from that ray to each GridLineSegment, projects
 * both ends back to pixels, and returns at most two lines within the pixel tolerance, nearest
 * first. When the interop is null, AddGridLines records nothing, so GridLines stays empty.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Tekla.Common.Geometry;
    using Tekla.Common.Geometry.Topology;
    using Tekla.ModelSharingFoundation.Data;
    using Interop = Tekla.ModelSharingFoundation.Data.Interop;

    /// <summary>
    /// Container class containing grid line instances to be sent/retrieved to/from clients.
    /// </summary>
    public class GridLineContainer : IDisposable
    {
        /// <summary>
        /// Interop handle; null when none was given or after Dispose, which nulls it so the
        /// container is deleted at most once.
        /// </summary>
        private Interop.GeometricModel geometricModelInteOp;
        private readonly View view;
        /// <summary>
        /// Id returned by CreateGridLineContainer; it stays 0 when the interop was null at
        /// construction.
        /// </summary>
        private readonly int gridLineContainerId;
        /// <summary>
        /// Maps each held grid line to its interop instance id, using GridLine's own equality. Its
        /// keys are what GridLines exposes and what both hit tests walk.
        /// </summary>
        private readonly Dictionary<GridLine, int> gridLineIds = new Dictionary<GridLine, int>();
        /// <summary>
        /// Reverse of gridLineIds, kept in step with it by AddGridLines and RemoveGridLines.
        /// </summary>
        private readonly Dictionary<int, GridLine> gridLineInstances = new Dictionary<int, GridLine>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GridLineContainer" /> class.
        /// </summary>
        /// <param name="geometricModelInteOpInterOp">The geometric model interop.</param>
        /// <param name="view">The view.</param>
        /// <param name="fontName">The font name.</param>
        /// <param name="fontSize">Size of the font.</param>
        /// <param name="foregroundColor">The foreground color.</param>
        /// <param name="backgroundColor">The background color.</param>
        /// <param name="normalLineWidth">Width of the normal line.</param>
        /// <param name="normalLineColor">The normal line color.</param>
        /// <param name="highlightedLineWidth">Width of the highlighted line.</param>
        /// <param name="highlightedLineColor">The highlighted line color.</param>
        /// <param name="selectedLineWidth">Width of the selected line.</param>
        /// <param name="selectedLineColor">The selected line color.</param>
        /// <param name="frontBufferLabels">if set to <c>true</c> [front buffer labels].</param>
        internal GridLineContainer(Interop.GeometricModel geometricModelInteOpInterOp, View view, string fontName, int fontSize, Color foregroundColor, Color backgroundColor, int normalLineWidth, Color normalLineColor, int highlightedLineWidth, Color highlightedLineColor, int selectedLineWidth, Color selectedLineColor, bool frontBufferLabels)
        {
            geometricModelInteOp = geometricModelInteOpInterOp;
            this.view = view;
            if (geometricModelInteOp != null)
            {
                // The font, colours and line widths for the normal, highlighted and selected
                // states are fixed here for the whole container.
                gridLineContainerId = geometricModelInteOp.CreateGridLineContainer(fontName, fontSize, foregroundColor, backgroundColor, normalLineWidth, normalLineColor, highlightedLineWidth, highlightedLineColor, selectedLineWidth, selectedLineColor, frontBufferLabels);
            }
        }

        /// <summary>
        /// Gets all the grid line elements in the view.
        /// </summary>
        /// <value>
        /// The grid lines.
        /// </value>
        public IEnumerable<GridLine> GridLines
        {
            get
            {
                // Returns the live key collection, not a copy. Enumerating it while AddGridLines
                // or RemoveGridLines runs throws InvalidOperationException, so GridLines itself
                // can't be passed to RemoveGridLines.
                return gridLineIds.Keys;
            }
        }

        /// <summary>
        /// Adds the grid lines.
        /// </summary>
        /// <param name="gridLines">The grid lines.</param>
        public void AddGridLines(IEnumerable<GridLine> gridLines)
        {
            foreach (GridLine gridLine in gridLines)
            {
                // The null check sits inside the loop, so with no interop every line is skipped
                // and none is recorded.
                if (geometricModelInteOp != null)
                {
                    var instanceId = geometricModelInteOp.CreateGridLine(gridLineContainerId, gridLine);
                    // A line already held makes Add throw ArgumentException after CreateGridLine
                    // has run for it; lines earlier in the sequence stay added.
                    gridLineIds.Add(gridLine, instanceId);
                    gridLineInstances.Add(instanceId, gridLine);
                }
            }
            // Runs once per call after the whole batch, even when the sequence was empty or
            // nothing was recorded.
            view.RecalculateGridLinesBoundingBox();
        }

        /// <summary>
        /// Removes the grid lines.
        /// </summary>
        /// <param name="gridLines">The grid lines.</param>
        public void RemoveGridLines(IEnumerable<GridLine> gridLines)
        {
            foreach (GridLine gridLine in gridLines)
            {
                // Throws KeyNotFoundException for a line that isn't held; lines earlier in the
                // sequence are already removed by then.
                int instanceId = gridLineIds[gridLine];
                if (geometricModelInteOp != null)
                {
                    // The interop instance is deleted before both local maps drop the line, using
                    // the id just looked up.
                    geometricModelInteOp.DeleteGridLine(gridLineContainerId, instanceId);
                }
                gridLineInstances.Remove(instanceId);
                gridLineIds.Remove(gridLine);
            }
            view.RecalculateGridLinesBoundingBox();
        }

        /// <summary>
        /// Sets the state of the grid line.
        /// </summary>
        /// <param name="gridLine">The grid line.</param>
        /// <param name="state">The state.</param>
        public void SetGridLineState(GridLine gridLine, GridLineState state)
        {
            // Maps the enum to the integer codes passed to the interop: Normal 0, Highlighted 1,
            // Selected 2.
            int stateValue = 0;
            switch (state)
            {
                case GridLineState.Normal:
                    stateValue = 0;
                    break;
                case GridLineState.Highlighted:
                    stateValue = 1;
                    break;
                case GridLineState.Selected:
                    stateValue = 2;
                    break;
                // An undefined enum value throws here, before any interop call is made.
                default: throw new ArgumentOutOfRangeException("state");
            }
            geometricModelInteOp.SetGridLineState(gridLineContainerId, gridLineIds[gridLine], stateValue);
        }

        /// <summary>
        /// Hit test gridlines with orthogonal projection.
        /// </summary>
        /// <param name="cameraLocation">The camera location.</param>
        /// <param name="cameraDirection">The camera direction.</param>
        /// <param name="cameraUpVector">The camera up vector.</param>
        /// <param name="viewPosition">The view position.</param>
        /// <param name="viewSize">Size of the view.</param>
        /// <param name="viewScale">The view scale.</param>
        /// <param name="tolerationSizeInPixels">The selection tolerance.</param>
        /// <returns>
        /// List of grid line objects in the model in view coordinates
        /// </returns>
        public IList<GridLine> HitTestGridLinesOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
            UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize, double viewScale, double tolerationSizeInPixels)
        {
            // Right vector is direction × up. It is passed to OrthogonalViewPosition to project
            // closest points back into pixels.
            UnitVector3 cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            Vector3 hitTestPoint;
            UnitVector3 hitVector;
            ConvertViewToWorldOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewPosition, viewSize,
                viewScale, out hitTestPoint, out hitVector);

            Ray3 ray = new Ray3(hitTestPoint, hitVector);

            // 1e8 is the starting bound, so a candidate whose extent is 1e8 or more is never kept.
            double closestExtent = 1e8;
            GridLine closestGridLineElement = null;
            double secondClosestExtent = 1e8;
            GridLine secondClosestGridLineElement = null;
            // Only GridLineSegment instances take part; other GridLine kinds are skipped.
            foreach (var gridLine in gridLineIds.Keys)
            {
                GridLineSegment gridLineSegment = gridLine as GridLineSegment;
                if (gridLineSegment != null)
                {
                    // Shortest connecting segment between the pick ray and this grid segment; its
                    // Extent is the ranking key below.
                    var shortestSegment = Tekla.Common.Geometry.DistanceRay3.ShortestSegmentTo(ray, gridLineSegment.Segment);
                    Vector2 negativeEnd = OrthogonalViewPosition(shortestSegment.NegativeEnd, cameraRightVector,
                        cameraUpVector, viewSize, viewScale);
                    Vector2 positiveEnd = OrthogonalViewPosition(shortestSegment.PositiveEnd, cameraRightVector,
                        cameraUpVector, viewSize, viewScale);

                    // Both ends go to pixel space, so the tolerance is in pixels. Example: ends 25
                    // apart along the right vector with viewScale 10 are 2.5 px apart, a hit for a
                    // tolerance of 3.
                    if ((negativeEnd - positiveEnd).Length <= tolerationSizeInPixels)
                    {
                        // Two-slot ranking where a new best pushes the old best into second place.
                        // Example: extents 5, 3, 4 give best 5; then best 3 and second 5; then 4
                        // replaces 5 as second.
                        if (shortestSegment.Extent < closestExtent)
                        {
                            secondClosestExtent = closestExtent;
                            closestExtent = shortestSegment.Extent;
                            secondClosestGridLineElement = closestGridLineElement;
                            closestGridLineElement = gridLine;
                        }
                        else if (shortestSegment.Extent < secondClosestExtent)
                        {
                            secondClosestExtent = shortestSegment.Extent;
                            secondClosestGridLineElement = gridLine;
                        }
                    }
                }
            }

            // The result holds zero, one or two lines, closest first.
            List<GridLine> gridLines = new List<GridLine>();

            if (closestGridLineElement != null)
            {
                gridLines.Add(closestGridLineElement);
            }
            if (secondClosestGridLineElement != null)
            {
                gridLines.Add(secondClosestGridLineElement);
            }

            return gridLines;
        }

        /// <summary>
        /// Hit test gridlines with perspective projection.
        /// </summary>
        /// <param name="cameraLocation">The camera location.</param>
        /// <param name="cameraDirection">The camera direction.</param>
        /// <param name="cameraUpVector">The camera up vector.</param>
        /// <param name="viewPosition">The view position.</param>
        /// <param name="viewSize">Size of the view.</param>
        /// <param name="cameraViewAngle">The camera view angle.</param>
        /// <param name="tolerationSizeInPixels">The selection tolerance.</param>
        /// <returns>
        /// List of grid line objects in the model in view coordinates
        /// </returns>
        public IList<GridLine> HitTestGridLinesPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
            UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize, Angle cameraViewAngle, int tolerationSizeInPixels)
        {
            // Right vector passed to PerspectiveViewPosition, matching the one
            // ConvertViewToWorldPerspective builds.
            UnitVector3 cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            Vector3 hitTestPoint;
            UnitVector3 hitVector;
            ConvertViewToWorldPerspective(cameraLocation, cameraDirection, cameraUpVector, viewPosition,
                viewSize, cameraViewAngle, out hitTestPoint, out hitVector);

            // In perspective the ray starts at the camera location, because
            // ConvertViewToWorldPerspective sets location to cameraLocation.
            Ray3 ray = new Ray3(hitTestPoint, hitVector);

            double closestExtent = 1e8;
            GridLine closestGridLineElement = null;
            double secondClosestExtent = 1e8;
            GridLine secondClosestGridLineElement = null;
            foreach (var gridLine in gridLineIds.Keys)
            {
                GridLineSegment gridLineSegment = gridLine as GridLineSegment;
                if (gridLineSegment != null)
                {
                    var shortestSegment = Tekla.Common.Geometry.DistanceRay3.ShortestSegmentTo(ray, gridLineSegment.Segment);

                    // A NegativeEnd at the camera location would make w zero in
                    // PerspectiveViewPosition and divide by zero, so such candidates are skipped.
                    if ((shortestSegment.NegativeEnd - ray.Origin).Length < 1e-4d)
                    {
                        continue;
                    }

                    Vector2 negativeEnd;
                    Vector2 positiveEnd;

                    negativeEnd = PerspectiveViewPosition(shortestSegment.NegativeEnd, cameraLocation,
                        cameraDirection, cameraRightVector, cameraUpVector, viewSize, cameraViewAngle);

                    positiveEnd = PerspectiveViewPosition(shortestSegment.PositiveEnd, cameraLocation, cameraDirection,
                        cameraRightVector, cameraUpVector, viewSize, cameraViewAngle);

                    // Same pixel-distance test and two-slot ranking as the orthogonal hit test.
                    if ((negativeEnd - positiveEnd).Length <= tolerationSizeInPixels)
                    {
                        if (shortestSegment.Extent < closestExtent)
                        {
                            secondClosestExtent = closestExtent;
                            closestExtent = shortestSegment.Extent;
                            secondClosestGridLineElement = closestGridLineElement;
                            closestGridLineElement = gridLine;
                        }
                        else if (shortestSegment.Extent < secondClosestExtent)
                        {
                            secondClosestExtent = shortestSegment.Extent;
                            secondClosestGridLineElement = gridLine;
                        }
                    }
                }
            }

            List<GridLine> gridLines = new List<GridLine>();

            if (closestGridLineElement != null)
            {
                gridLines.Add(closestGridLineElement);
            }
            if (secondClosestGridLineElement != null)
            {
                gridLines.Add(secondClosestGridLineElement);
            }

            return gridLines;

        }

        #region Implementation of IDisposable

        /// <summary>
        /// Releases all the resources the current instance of the class has.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: release through Dispose(true), then tell the GC no
            // finalization is needed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called when the object is being disposed.
        /// </summary>
        /// <param name="disposing">A value indicating whether all resources are being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // A second call finds the interop null and does nothing; the two dictionaries are left
            // as they are.
            if (disposing && (geometricModelInteOp != null))
            {
                geometricModelInteOp.DeleteGridLineContainer(gridLineContainerId);
                geometricModelInteOp = null;
            }
        }

        #endregion

        /// <summary>
        /// Builds a ray parallel to the camera direction, starting in the camera plane at the
        /// pixel's offset from the view centre times viewScale. View sizes below 1 are clamped to
        /// 1.
        /// </summary>
        private static void ConvertViewToWorldOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
            UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize, double viewScale,
                out Vector3 location, out UnitVector3 direction)
        {
            double viewWidth = viewSize.X;
            double viewHeight = viewSize.Y;
            if (viewWidth < 1)
            {
                viewWidth = 1;
            }
            if (viewHeight < 1)
            {
                viewHeight = 1;
            }
            var cameraRightVector = cameraDirection.Cross(cameraUpVector);
            var tmpHalfWidth = viewWidth / 2.0;
            var tmpHalfHeight = viewHeight / 2.0;

            // Pixel Y grows downward, hence the subtraction. Example: view 800×600, pixel (500,
            // 200), scale 0.5 gives 50 along right and −(−100 × 0.5) = +50 along up.
            var displacement = (cameraRightVector * ((viewPosition.X - tmpHalfWidth) * viewScale)) -
                               (cameraUpVector * ((viewPosition.Y - tmpHalfHeight) * viewScale));

            location = cameraLocation + displacement;
            direction = cameraDirection;
        }

        /// <summary>
        /// Builds a ray from the camera through the pixel on an image plane zoomDistance pixels
        /// ahead. The view angle spans the larger view dimension.
        /// </summary>
        private static void ConvertViewToWorldPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize, Angle viewAngle,
            out Vector3 location, out UnitVector3 direction)
        {
            var viewWidth = Math.Max(1,viewSize.X);
            var viewHeight = Math.Max(1, viewSize.Y);

            UnitVector3 cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            // Example: width 800, height 600, 90° angle gives 400 / tan 45° = 400.
            var zoomDistance = viewSize.Y > viewSize.X
                                       ? viewSize.Y/2/Math.Tan(viewAngle.Radians/2)
                                       : viewSize.X/2/Math.Tan(viewAngle.Radians/2);

            var x = viewPosition.X - (viewWidth/2);
            // Negated so that pixels above the centre map to positive up. Example: pixel (800,
            // 300) in an 800×600 view gives x = 400, y = 0, a direction 45° to the right at the
            // view edge.
            var y = -(viewPosition.Y - (viewHeight/2));

            location = cameraLocation;
            direction = (cameraDirection * zoomDistance + cameraRightVector*x + cameraUpVector*y).GetNormalized();
        }

        /// <summary>
        /// Projects a world point onto the up and right axes, divides by viewScale (world units per
        /// pixel), offsets by the view centre and flips vertically. The hit test only subtracts two
        /// results, so the constant centre offset cancels there.
        /// </summary>
        private Vector2 OrthogonalViewPosition(Vector3 point, UnitVector3 cameraRight, UnitVector3 cameraUp, Vector2 viewSize, double viewScale)
        {
            double cameraU = point.Dot(cameraUp);
            double cameraV = point.Dot(cameraRight);
            return new Vector2(viewSize.X / 2.0 + cameraV / viewScale, viewSize.Y / 2.0 - cameraU / viewScale);
        }

        /// <summary>
        /// Inverse of ConvertViewToWorldPerspective: camera-relative coordinates are scaled by
        /// zoomDistance over depth and shifted to the view centre.
        /// </summary>
        private Vector2 PerspectiveViewPosition(Vector3 point,
            Vector3 cameraLocation, UnitVector3 cameraDirection,
            UnitVector3 cameraRightVector,
            UnitVector3 cameraUpVector,
            Vector2 viewSize, Angle cameraViewAngle)
        {
            var zoomDistance = viewSize.Y > viewSize.X
                                       ? viewSize.Y / 2 / Math.Tan(cameraViewAngle.Radians / 2)
                                       : viewSize.X / 2 / Math.Tan(cameraViewAngle.Radians / 2);

            Vector3 reverseCameraDirectionVector = point - cameraLocation;
            // w is the depth along the view direction. A point behind the camera gives negative w
            // and a mirrored position.
            var w = reverseCameraDirectionVector.Dot(cameraDirection);
            var y = -reverseCameraDirectionVector.Dot(cameraUpVector);
            var x = reverseCameraDirectionVector.Dot(cameraRightVector);

            var viewPoint = new Vector2(x, y);
            // Example: a point 1000 ahead and 500 right, zoomDistance 400, view 800×600, gives x =
            // 500 × 400 / 1000 + 400 = 600 px.
            return (viewPoint*zoomDistance)/w + viewSize/2.0;
        }

    }
}
