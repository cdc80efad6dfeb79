/*
 * Holds a plane's grid lines and their presentation, and hit-tests those lines from a pixel in a
 * view. Each hit test first turns the pixel into a world ray: a parallel camera ray for orthogonal
 * views, or a ray from the camera location for perspective views. It then takes the shortest
 * segment between that ray and every GridLineSegment. A line is a candidate when that segment,
 * projected back to the screen, is no longer than the pixel tolerance. Up to two candidates with
 * the smallest world distance are returned, nearest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.Common.Geometry;

using ContractVerification = System.Diagnostics.Contracts.Contract;

namespace Tekla.ModelSharingFoundation.Data
{
    public class GridPlane
    {
        private readonly List<GridLine> gridLines;

        private readonly GridPlanePresentation presentation;

        public GridPlane(IEnumerable<GridLine> gridLines, GridPlanePresentation presentation)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection are
            // not seen; a null sequence makes the List constructor throw.
            this.gridLines = new List<GridLine>(gridLines);
            this.presentation = presentation;
        }

        public IEnumerable<GridLine> GridLines
        {
            get
            {
                // Hands out the internal list itself, typed only as IEnumerable.
                return this.gridLines;
            }
        }

        public GridPlanePresentation Presentation
        {
            get
            {
                return this.presentation;
            }
        }

        /// <summary>
        /// viewScale is world units per pixel: ConvertViewToWorldOrthogonal multiplies pixel
        /// offsets by it and OrthogonalViewPosition divides by it; the result holds zero, one or
        /// two lines.
        /// </summary>
        public IList<GridLine> HitTestGridLinesOrthogonal(
            Vector3 cameraLocation, 
            UnitVector3 cameraDirection, 
            UnitVector3 cameraUpVector, 
            Vector2 viewPosition, 
            Vector2 viewSize,
            double viewScale,
            double tolerationSizeInPixels)
        {
            var cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            Vector3 centerPosition;
            UnitVector3 centerDirection;
            ConvertViewToWorldOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewPosition, viewSize, viewScale, out centerPosition, out centerDirection);

            Ray3 centerRay = new Ray3(centerPosition, centerDirection);

            // Search two points nearest the ray.
            double minimumDistance1 = 100000000.0;
            // Two-best tracking; because of the 1e8 starting distances, a line whose shortest
            // segment is 1e8 world units or longer is never picked.
            GridLine gridLine1 = null;
            double minimumDistance2 = 100000000.0;
            GridLine gridLine2 = null;
            foreach (var gridLine in this.gridLines)
            {
                // Only GridLineSegment instances are measured; any other GridLine subclass is
                // skipped.
                GridLineSegment segment = gridLine as GridLineSegment;
                if (segment != null)
                {
                    // The shortest distance to the ray for each of the points - distance segments.
                    var shortestSegment = DistanceRay3.ShortestSegmentTo(centerRay, segment.Segment);

                    // Both ends are projected relative to the world origin rather than the camera,
                    // but only their difference is used, so that offset cancels and the delta is
                    // the on-screen length of the shortest segment.
                    var startViewPosition = OrthogonalViewPosition(shortestSegment.NegativeEnd, cameraRightVector, cameraUpVector, viewSize, viewScale);
                    var endViewPosition = OrthogonalViewPosition(shortestSegment.PositiveEnd, cameraRightVector, cameraUpVector, viewSize, viewScale);
                    var deltaViewPosition = startViewPosition - endViewPosition;
                    // Example: a shortest segment 6 world units long across the view at viewScale
                    // 2 spans 3 pixels, so with tolerance 5 the line is a candidate; any length
                    // along the view direction drops out of the projection.
                    if (!(deltaViewPosition.Length > tolerationSizeInPixels))
                    {
                        if (shortestSegment.Extent < minimumDistance1)
                        {
                            // A new nearest line pushes the old nearest into second place; the
                            // strict comparisons keep the earlier line on ties.
                            minimumDistance2 = minimumDistance1;
                            minimumDistance1 = shortestSegment.Extent;
                            gridLine2 = gridLine1;
                            gridLine1 = gridLine;
                        }
                        else if (shortestSegment.Extent < minimumDistance2)
                        {
                            minimumDistance2 = shortestSegment.Extent;
                            gridLine2 = gridLine;
                        }
                    }
                }
            }

            List<GridLine> result = new List<GridLine>(2);
            if (gridLine1 != null)
            {
                result.Add(gridLine1);
            }

            if (gridLine2 != null)
            {
                result.Add(gridLine2);
            }

            return result;
        }

        /// <summary>
        /// Perspective counterpart of the orthogonal hit test: the ray starts at the camera and
        /// passes through the pixel on a screen set by cameraViewAngle, and the tolerance is a
        /// whole pixel count.
        /// </summary>
        public IList<GridLine> HitTestGridLinesPerspective(
            Vector3 cameraLocation, 
            UnitVector3 cameraDirection, 
            UnitVector3 cameraUpVector, 
            Vector2 viewPosition, 
            Vector2 viewSize, 
            Angle cameraViewAngle, 
            int tolerationSizeInPixels)
        {
            var cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            Vector3 centerPosition;
            UnitVector3 centerDirection;
            ConvertViewToWorldPerspective(cameraLocation, cameraDirection, cameraUpVector, viewPosition, viewSize, cameraViewAngle, out centerPosition, out centerDirection);

            Ray3 centerRay = new Ray3(centerPosition, centerDirection);

            // Search two points nearest the ray.
            double minimumDistance1 = 100000000.0;
            GridLine gridLine1 = null;
            double minimumDistance2 = 100000000.0;
            GridLine gridLine2 = null;
            foreach (var gridLine in this.gridLines)
            {
                GridLineSegment segment = gridLine as GridLineSegment;
                if (segment != null)
                {
                    // The shortest distance to the ray for each of the points - distance segments.
                    var shortestSegment = DistanceRay3.ShortestSegmentTo(centerRay, segment.Segment);

                    // The 0.0001 threshold is in world units from the ray origin, which the
                    // conversion sets to cameraLocation.
                    if (!((shortestSegment.NegativeEnd - centerRay.Origin).Length < 1.0/10000.0))
                    {
                        // This saves us from large view positions, if the direction from
                        // camera is exactly the grid segment start. However, remove the
                        // would be zero view position, as it is ambigious and could
                        // be quite big if the location is really close to the segment.

                        var startViewPosition = PerspectiveViewPosition(shortestSegment.NegativeEnd, cameraLocation, cameraDirection, cameraRightVector, cameraUpVector, viewSize, cameraViewAngle);
                        var endViewPosition = PerspectiveViewPosition(shortestSegment.PositiveEnd, cameraLocation, cameraDirection, cameraRightVector, cameraUpVector, viewSize, cameraViewAngle);
                        var deltaViewPosition = startViewPosition - endViewPosition;
                        if (!(deltaViewPosition.Length > tolerationSizeInPixels))
                        {
                            if (shortestSegment.Extent < minimumDistance1)
                            {
                                minimumDistance2 = minimumDistance1;
                                minimumDistance1 = shortestSegment.Extent;
                                gridLine2 = gridLine1;
                                gridLine1 = gridLine;
                            }
                            else if (shortestSegment.Extent < minimumDistance2)
                            {
                                minimumDistance2 = shortestSegment.Extent;
                                gridLine2 = gridLine;
                            }
                        }
                    }
                }
            }

            List<GridLine> result = new List<GridLine>(2);
            if (gridLine1 != null)
            {
                result.Add(gridLine1);
            }

            if (gridLine2 != null)
            {
                result.Add(gridLine2);
            }

            return result;
        }

        /// <summary>
        /// Maps a pixel to a ray parallel to cameraDirection whose origin is shifted across the
        /// view plane, with pixel y growing downward from the top edge.
        /// </summary>
        private static void ConvertViewToWorldOrthogonal(
            Vector3 cameraLocation,
            UnitVector3 cameraDirection,
            UnitVector3 cameraUpVector,
            Vector2 viewPosition,
            Vector2 viewSize,
            double viewScale,
            out Vector3 location,
            out UnitVector3 direction)
        {
            double viewSizeX = viewSize.X;
            double viewSizeY = viewSize.Y;

            // Avoid devide by zero errors.
            if (viewSizeX < 1.0)
            {
                viewSizeX = 1.0;
            }

            if (viewSizeY < 1.0)
            {
                viewSizeY = 1.0;
            }

            // Non-unit cross product: its length is one only when direction and up are
            // perpendicular unit vectors, and the right offset scales with it.
            Vector3 cameraRightVector = cameraDirection.Cross(cameraUpVector);

            var halfViewSizeX = viewSizeX / 2.0;
            var halfViewSizeY = viewSizeY / 2.0;
            // Example: view 800 by 600, viewScale 2, pixel (500, 300) gives right * 200 and no up
            // offset, so the ray starts 200 world units right of the camera; the up term is
            // subtracted because pixel y grows downward.
            Vector3 viewOffset = cameraRightVector * ((viewPosition.X - halfViewSizeX) * viewScale) 
                - cameraUpVector * ((viewPosition.Y - halfViewSizeY) * viewScale);
            location = cameraLocation + viewOffset;
            direction = cameraDirection;
        }

        /// <summary>
        /// Maps a pixel to a ray from cameraLocation through that pixel on a virtual screen placed
        /// distanceToCameraScreen pixels ahead, where the view angle spans the larger of the two
        /// view dimensions.
        /// </summary>
        private static void ConvertViewToWorldPerspective(
            Vector3 cameraLocation,
            UnitVector3 cameraDirection,
            UnitVector3 cameraUpVector,
            Vector2 viewPosition,
            Vector2 viewSize,
            Angle viewAngle,
            out Vector3 location,
            out UnitVector3 direction)
        {
            double viewSizeX = Math.Max(1.0, viewSize.X);
            double viewSizeY = Math.Max(1.0, viewSize.Y);

            // Direction should be normalized
            var cameraRightVector = cameraDirection.UnitCross(cameraUpVector);

            // Uses the unclamped size. Example: 800 by 600 with a 90 degree angle gives (800 / 2)
            // / tan(45°) = 400.
            double distanceToCameraScreen = (viewSize.Y > viewSize.X)
                ? ((double)viewSize.Y / 2.0) / Math.Tan(viewAngle.Radians / 2.0)
                : ((double)viewSize.X / 2.0) / Math.Tan(viewAngle.Radians / 2.0);

            var horizontalPositionOffset = viewPosition.X - (viewSizeX / 2);
            // Example continued: pixel (600, 150) gives horizontal 200 and vertical 150, with the
            // sign flipped so screen up is world up; the direction is then normalize(direction *
            // 400 + right * 200 + up * 150).
            var verticalPositionOffset = -(viewPosition.Y - (viewSizeY / 2));

            location = cameraLocation;

            Vector3 vectorFromLocationToCameraScreen = cameraDirection * distanceToCameraScreen + cameraRightVector * horizontalPositionOffset + cameraUpVector * verticalPositionOffset;
            direction = vectorFromLocationToCameraScreen.GetNormalized();
        }

        /// <summary>
        /// Projects a world point to pixels for an orthogonal view centred on the world origin
        /// rather than the camera; callers only use the difference of two results, where that
        /// choice cancels.
        /// </summary>
        private Vector2 OrthogonalViewPosition(Vector3 point, UnitVector3 cameraRight, UnitVector3 cameraUp, Vector2 viewSize, double viewScale)
        {
            var upOffset = point.Dot(cameraUp);
            var rightOffset = point.Dot(cameraRight);
            var viewPositionX = (viewSize.X / 2.0) + (rightOffset / viewScale);
            var viewPositionY = (viewSize.Y / 2.0) - (upOffset / viewScale);
            return new Vector2(viewPositionX, viewPositionY);
        }

        /// <summary>
        /// Projects a world point to pixels for a perspective view: its right and up offsets from
        /// the camera are scaled by screen distance over depth along cameraDirection, then moved to
        /// the view centre.
        /// </summary>
        private Vector2 PerspectiveViewPosition(
            Vector3 point,
            Vector3 cameraLocation,
            UnitVector3 cameraDirection,
            UnitVector3 cameraRightVector,
            UnitVector3 cameraUpVector,
            Vector2 viewSize,
            Angle cameraViewAngle)
        {
            // Same larger-dimension rule as ConvertViewToWorldPerspective, so rays and projected
            // points share one screen.
            var distanceToScreen = (viewSize.Y > viewSize.X)
                ? ((double)viewSize.Y / 2.0) / Math.Tan(cameraViewAngle.Radians / 2.0)
                : ((double)viewSize.X / 2.0) / Math.Tan(cameraViewAngle.Radians / 2.0);

            var vectorFromCameraToPoint = point - cameraLocation;
            var directionOffset = vectorFromCameraToPoint.Dot(cameraDirection);
            var verticalOffset = -vectorFromCameraToPoint.Dot(cameraUpVector);
            var horizontalOffset = vectorFromCameraToPoint.Dot(cameraRightVector);
            var alignedPosition = new Vector2(horizontalOffset, verticalOffset);
            // Example: 800 by 600 at 90 degrees (distance 400), a point 400 ahead, 100 right and
            // 50 up maps to (100, -50) * 400 / 400 + (400, 300) = (500, 250); a point at depth
            // zero gives infinite or NaN coordinates.
            return alignedPosition * distanceToScreen / directionOffset + viewSize / 2.0;
        }
    }
}
