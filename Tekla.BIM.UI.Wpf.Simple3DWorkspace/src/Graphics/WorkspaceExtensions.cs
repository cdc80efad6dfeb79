/*
 * Computes camera placements and markup shapes for the workspace, and zooms its view. Every ZoomTo
 * overload that takes objects, markups or grids reduces them to one AxisAlignedBox3 and passes it
 * to ZoomTo(AxisAlignedBox3). That overload gets a camera from GetCameraZoomTo and animates the
 * workspace manipulator to it over one second. AlignCameraToGeometry works the same way with
 * GetCameraAlignedToGeometry. The rectangle and circle helpers turn view coordinates into 2D
 * segments, which the camera turns into markup entities or a pen draws.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.BIM.Toolkit;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using ProjectionType = Tekla.BIM.UI.Wpf.Simple3DWorkspace.ProjectionType;

    /// <summary>
    /// Provides extension methods for <see cref="IWorkspace"/>.
    /// </summary>
    public static class WorkspaceExtensions
    {
        /// <summary>
        /// The invalid bounding box.
        /// </summary>
        public static readonly AxisAlignedBox3 InvalidBoundingBox = new AxisAlignedBox3(
            double.MaxValue, double.MinValue, double.MaxValue, double.MinValue, double.MaxValue, double.MinValue);

        /// <summary>
        /// Align the camera to a certain geometry.
        /// </summary>
        public static void AlignCameraToGeometry(this IWorkspace workspace, GeometryPoint geometry)
        {
            // If the geometry is null or has no normal, the returned camera is built from the
            // current one with no changes, so the animation ends where it starts.
            Camera alignedCamera = GetCameraAlignedToGeometry(workspace, geometry);

            workspace.Manipulator.AnimateCamera(alignedCamera, TimeSpan.FromSeconds(1.0));
        }

        /// <summary>
        /// Calculates a bounding box for a number of segments.
        /// </summary>
        public static AxisAlignedBox3 CalculateBoundingBox(this IEnumerable<Segment3> segments)
        {
            // The seed has each minimum at double.MaxValue and each maximum at double.MinValue, so
            // a merge by per-axis min and max leaves just the first segment's box. With no
            // segments, the seed itself is returned.
            return segments.Aggregate(
                InvalidBoundingBox,
                (boundingBox, segment) => boundingBox.CreateMergedWith(new AxisAlignedBox3(segment.NegativeEnd, segment.PositiveEnd)));
        }

        /// <summary>
        /// Calculates the center point of a number of reference objects.
        /// </summary>
        public static Vector3 CenterPoint(this IEnumerable<ReferenceObject> referenceObjects)
        {
            // The flag lets the first object's box start the merge instead of a seed. With no
            // objects the loop never runs, and the center of the default box is returned.
            bool isFirst = true;
            AxisAlignedBox3 boundingBox = default(AxisAlignedBox3);

            foreach (ReferenceObject referenceObject in referenceObjects)
            {
                if (isFirst)
                {
                    boundingBox = referenceObject.BoundingBox;
                    isFirst = false;
                }
                else
                {
                    boundingBox = boundingBox.CreateMergedWith(referenceObject.BoundingBox);
                }
            }

            return boundingBox.Center;
        }

        /// <summary>
        /// Creates a rectangular markup entity.
        /// </summary>
        public static MarkupEntity CreateRectangle(this IWorkspace workspace, Vector2 corner1, Vector2 corner2)
        {
            // Corners closer than one square unit of area count as a click, not a drag. For
            // example, (5,5) and (5,40) give area 0 and an empty markup entity.
            const int Eps = 1;
            double area = Math.Abs((corner1.X - corner2.X) * (corner1.Y - corner2.Y));

            if (area > Eps)
            {
                // Sorting into a min and a max corner makes the result independent of drag
                // direction. (10,20) and (4,50) give area 180, a corner11 of (4,20) and a corner22
                // of (10,50).
                var corner11 = new Vector2(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y));
                var corner22 = new Vector2(Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y));

                // Two edges start at the min corner and two at the max corner. Together they close
                // the rectangle.
                return workspace.Camera.CreateMarkupEntity(
                    workspace.Manipulator.ViewSize,
                    new[]
                    {
                        new Segment2(new Vector2(corner11.X, corner11.Y), new Vector2(corner22.X, corner11.Y)),
                        new Segment2(new Vector2(corner11.X, corner11.Y), new Vector2(corner11.X, corner22.Y)),
                        new Segment2(new Vector2(corner22.X, corner22.Y), new Vector2(corner22.X, corner11.Y)),
                        new Segment2(new Vector2(corner22.X, corner22.Y), new Vector2(corner11.X, corner22.Y))
                    });
            }

            // A degenerate drag still returns a markup entity, just one with no segments.
            return workspace.Camera.CreateMarkupEntity(
                workspace.Manipulator.ViewSize,
                Enumerable.Empty<Segment2>());
        }

        /// <summary>
        /// Creates a circle markup entity.
        /// </summary>
        public static MarkupEntity CreateCircle(this IWorkspace workspace, Vector2 center, double radius)
        {
            // Y is flipped against the view height, and each new point subtracts the sine. For
            // example, center (100,30), view height 400 and radius 10 give a start at (110,370),
            // and t = π/2 gives (100,360).
            Vector2 viewSize = workspace.Manipulator.ViewSize;

            double cx = center.X;
            double cy = viewSize.Y - center.Y;
            // A step of π/10 makes a polygon of up to 20 chords. Each chord starts where the
            // previous one ended, starting at angle 0.
            double dt = Math.PI / 10.0;
            double px = cx + (radius * Math.Cos(0));
            double py = cy;
            var circleSegments = new List<Segment2>();

            // Define segment 
            for (double t = dt; t <= 2 * Math.PI; t += dt)
            {
                double qx = cx + (radius * Math.Cos(t));
                double qy = cy - (radius * Math.Sin(t));
                Segment2 segment = new Segment2(new Vector2(px, py), new Vector2(qx, qy));
                circleSegments.Add(segment);
                px = qx;
                py = qy;
            }

            return workspace.Camera.CreateMarkupEntity(
                workspace.Manipulator.ViewSize,
                circleSegments);
        }

        /// <summary>
        /// Draws a circle.
        /// </summary>
        public static void DrawCircle(this IWorkspace workspace, IWorkspaceGraphicsPen planeGraphics, Vector2 center, double radius)
        {
            // Same polygon as CreateCircle, but drawn directly between the pen's Begin and End
            // instead of becoming a markup entity.
            planeGraphics.Begin();
            Vector2 viewSize = workspace.Manipulator.ViewSize;

            double cx = center.X;
            double cy = viewSize.Y - center.Y;
            double dt = Math.PI / 10.0;
            double px = cx + (radius * Math.Cos(0));
            double py = cy;
            var circleSegments = new List<Segment2>();

            // Define segment 
            for (double t = dt; t <= 2 * Math.PI; t += dt)
            {
                double qx = cx + (radius * Math.Cos(t));
                double qy = cy - (radius * Math.Sin(t));
                Segment2 segment = new Segment2(new Vector2(px, py), new Vector2(qx, qy));
                circleSegments.Add(segment);
                px = qx;
                py = qy;
            }

            // The anchor for the view-space segments is the point at parameter 10 on the world
            // line under view position (0, viewSize.Y).
            Vector3 drawPoint = workspace.Manipulator.ViewToWorld(new Vector2(0, viewSize.Y)).GetPointAt(10.0);
            planeGraphics.DrawLines(drawPoint, circleSegments);
            // Closes the Begin call above. An exception in between would leave the pen open.
            planeGraphics.End();
        }

        /// <summary>
        /// Returns the plane only when the point lies beyond a spot 0.1 along the plane direction;
        /// otherwise it returns null. With the plane at the origin facing +Z, z = 0.05 gives -0.05
        /// and null, while z = 1 returns the plane.
        /// </summary>
        public static IClipPlane GetClippingPlane(this IClipPlane plane, Vector3 point)
        {
            var estimatedPlaneLocation = plane.Location + (Vector3)plane.Direction * 0.1;

            return (point - estimatedPlaneLocation).Dot(plane.Direction) > 0 ? plane : null;
        }

        /// <summary>
        /// Returns null when nothing is picked at the view position or the picked geometry has no
        /// normal.
        /// </summary>
        public static Plane3? GetDrawingPlane(this IWorkspace workspace, Vector2 position)
        {
            var geometry = workspace.Manipulator.PickGeometry(position);

            if (geometry != null && geometry.Normal != null)
            {
                // The plane is pushed 10 units along the normal off the picked surface.
                return new Plane3(geometry.Normal.Value, geometry.Point + geometry.Normal.Value * 10);
            }

            return null;
        }

        public static Camera GetCameraAlignedToGeometry(this IWorkspace workspace, GeometryPoint geometry, Camera instance = null)
        {
            // Works on a new Camera built from instance when given, otherwise from the workspace
            // camera.
            Camera alignedCamera = instance != null ? new Camera(instance) : new Camera(workspace.Camera);

            if (geometry != null
                && geometry.Normal != null)
            {
                // Keeps the current camera-to-point distance. A point at the origin, a camera at
                // (0,0,5) and a normal of (1,0,0) give a location of (5,0,0) and a direction of
                // (-1,0,0).
                double distance = (geometry.Point - alignedCamera.Location).Length;

                alignedCamera.Location = geometry.Point + (distance * geometry.Normal.Value);
                alignedCamera.Direction = -geometry.Normal.Value;
                alignedCamera.PreventRoll();
            }

            return alignedCamera;
        }

        public static Camera GetCameraZoomTo(this IWorkspace workspace, AxisAlignedBox3 boundingBox, Camera instance = null)
        {
            Camera alignedCamera = instance != null ? new Camera(instance) : new Camera(workspace.Camera);

            if (alignedCamera.ProjectionType == ProjectionType.Perspective)
            {
                // The largest extent sets the fit. For extent 10 and a view angle of 60 degrees
                // (ViewAngle is converted to radians here), 10 / tan 30° ≈ 17.32, which times 2.5
                // gives about 43.3.
                double olength = Math.Max(boundingBox.ExtentX, Math.Max(boundingBox.ExtentY, boundingBox.ExtentZ));

                // Be under estimate to fit the zoomed geometry in perspective mode.
                double zoomToDistance = olength / Math.Tan(alignedCamera.ViewAngle.ToRadians() / 2) * 2.5;

                // Backs the camera away from the box center against its own unchanged direction.
                alignedCamera.Location = boundingBox.Center - alignedCamera.Direction * zoomToDistance;
            }
            else
            {
                Vector2 min = new Vector2(0, 0);
                Vector2 max = new Vector2(0, 0);
                Vector2 viewSize = workspace.Manipulator.ViewSize;

                // Bits 0 to 2 of i choose the min or max for X, Y and Z, so the loop visits all 8
                // box corners, projected by the camera being fitted.
                for (int i = 0; i < 8; ++i)
                {
                    Vector3 v = new Vector3(0, 0, 0);
                    v.X = ((i & 1) == 1) ? boundingBox.MinX : boundingBox.MaxX;
                    v.Y = ((i & 2) == 2) ? boundingBox.MinY : boundingBox.MaxY;
                    v.Z = ((i & 4) == 4) ? boundingBox.MinZ : boundingBox.MaxZ;

                    Vector2 vv = alignedCamera.WorldToView(v, viewSize);

                    // The first corner seeds both min and max, so the zero vectors above never
                    // take part.
                    if (i == 0)
                    {
                        min = vv;
                        max = vv;
                    }

                    min.X = Math.Min(min.X, vv.X);
                    max.X = Math.Max(max.X, vv.X);
                    min.Y = Math.Min(min.Y, vv.Y);
                    max.Y = Math.Max(max.Y, vv.Y);
                }

                // o is the projected box size in view units.
                Vector2 o = max - min;

                // A floor of 10 keeps a box that projects to a line or a point from driving the
                // scale toward zero.
                o.X = Math.Max(10.0, o.X);
                o.Y = Math.Max(10.0, o.Y);

                // Same floor for a view that has no size yet, so the division below never divides
                // by zero.
                viewSize.X = Math.Max(10.0, viewSize.X);
                viewSize.Y = Math.Max(10.0, viewSize.Y);

                Plane3 cameraPlane = new Plane3(alignedCamera.Direction, alignedCamera.Location);
                Line3 cameraLine = new Line3(boundingBox.Center, alignedCamera.Direction);

                // For o = (200,100) and a view of (800,600), the ratios are 0.25 and 0.167.
                // ViewScale is then multiplied by 1.25 × 0.25 = 0.3125.
                alignedCamera.ViewScale *= 1.25 * (Math.Max(o.X / viewSize.X, o.Y / viewSize.Y));
                // Slides the box center along the camera direction onto the camera's own plane.
                // This centers the view on the box without changing its depth.
                alignedCamera.Location = IntersectionPlane3.IntersectionWith(cameraPlane, cameraLine).GetValueOrDefault();
            }

            return alignedCamera;
        }

        /// <summary>
        /// Zooms the 3D graphics view to fit camera view around the given bounding box.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="boundingBox">The bounding box around which the camera will be zoomed.</param>
        public static void ZoomTo(this IWorkspace workspace, AxisAlignedBox3 boundingBox)
        {
            Camera zoomedCamera = GetCameraZoomTo(workspace, boundingBox);

            // All box-based zooms end here with a one-second animation.
            workspace.Manipulator.AnimateCamera(zoomedCamera, TimeSpan.FromSeconds(1.0));
        }

        /// <summary>
        /// Zooms the 3D graphics view to given reference object's bounding limits.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="referenceObject">Reference object.</param>
        /// <returns>True if zooming was done, False otherwise.</returns>
        public static bool ZoomTo(this IWorkspace workspace, ReferenceObject referenceObject)
        {
            if (referenceObject == null)
            {
                throw new ArgumentNullException("referenceObject");
            }

            AxisAlignedBox3 bbox;
            // Returns false without moving the camera when the workspace has no box for the
            // object.
            if (workspace.Objects.GetBoundingBox(referenceObject, out bbox))
            {
                ZoomTo(workspace, bbox);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms the 3D graphics view to given grids's bounding limits.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="grid">Grid.</param>
        /// <returns>True if zooming was done, False otherwise.</returns>
        public static bool ZoomTo(this IWorkspace workspace, IGrid grid)
        {
            if (grid == null)
            {
                throw new ArgumentNullException("grid");
            }

            // Returns false without moving the camera when the grid's box fails the validity
            // check.
            if (GeometryExtensions.IsValid(grid.BoundingBox))
            {
                ZoomTo(workspace, grid.BoundingBox);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms the 3D graphics view to given markup's bounding limits.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="markup">Markup.</param>
        /// <returns>True if zooming was done, False otherwise.</returns>
        public static bool ZoomTo(this IWorkspace workspace, IMarkup markup)
        {
            if (markup == null)
            {
                throw new ArgumentNullException("markup");
            }

            // Returns false without moving the camera when the markup's box fails the validity
            // check.
            if (GeometryExtensions.IsValid(markup.BoundingBox))
            {
                ZoomTo(workspace, markup.BoundingBox);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms the 3D graphic view to fit camera view around the given area.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="objects">Enumerable of reference objects.</param>
        /// <param name="markups">Enumerable of markups.</param>
        /// <param name="grids">Enumerable of grids.</param>
        /// <returns>True if zooming was done, False otherwise.</returns>
        public static bool ZoomTo(this IWorkspace workspace, IEnumerable<ReferenceObject> objects = null, IEnumerable<IMarkup> markups = null, IEnumerable<IGrid> grids = null)
        {
            // Null collections become empty ones, so any mix of the three, even all null, can be
            // passed.
            objects = objects ?? Enumerable.Empty<ReferenceObject>();
            markups = markups ?? Enumerable.Empty<IMarkup>();
            grids = grids ?? Enumerable.Empty<IGrid>();

            // Starts from the invalid box, so only real boxes shape the result.
            AxisAlignedBox3 overallBoundingBox = InvalidBoundingBox;

            if (objects.Any())
            {
                overallBoundingBox = objects.Aggregate(
                    overallBoundingBox,
                    (current, referenceObject) =>
                    {
                        AxisAlignedBox3 bbox;
                        // Objects without a bounding box in the workspace are skipped instead of
                        // failing the zoom.
                        if (workspace.Objects.GetBoundingBox(referenceObject, out bbox))
                        {
                            current = current.CreateMergedWith(bbox);
                        }

                        return current;
                    });
            }

            if (markups.Any())
            {
                overallBoundingBox = markups.Aggregate(
                    overallBoundingBox,
                    (current, markup) =>
                    {
                        // Invalid markup boxes are skipped.
                        if (markup.BoundingBox.IsValid())
                        {
                            current = current.CreateMergedWith(markup.BoundingBox);
                        }

                        return current;
                    });
            }

            if (grids.Any())
            {
                overallBoundingBox = grids.Aggregate(
                    overallBoundingBox,
                    (current, grid) =>
                    {
                        // Invalid grid boxes are skipped.
                        if (grid.BoundingBox.IsValid())
                        {
                            current = current.CreateMergedWith(grid.BoundingBox);
                        }

                        return current;
                    });
            }

            // Stays invalid when no box was merged, and then the method returns false.
            if (GeometryExtensions.IsValid(overallBoundingBox))
            {
                // Apply buffer for Volume 0 objects:
                const int Eps = 100;

                double minX = overallBoundingBox.MinX;
                double maxX = overallBoundingBox.MaxX;
                double minY = overallBoundingBox.MinY;
                double maxY = overallBoundingBox.MaxY;
                double minZ = overallBoundingBox.MinZ;
                double maxZ = overallBoundingBox.MaxZ;

                // Any axis thinner than 10 is widened by 100 on each side. For example, a flat
                // slab with Z from 500 to 503 becomes 400 to 603.
                if (minX.Near(maxX, 10))
                {
                    minX -= Eps;
                    maxX += Eps;
                }

                if (minY.Near(maxY, 10))
                {
                    minY -= Eps;
                    maxY += Eps;
                }

                if (minZ.Near(maxZ, 10))
                {
                    minZ -= Eps;
                    maxZ += Eps;
                }

                overallBoundingBox = new AxisAlignedBox3(minX, maxX, minY, maxY, minZ, maxZ);

                // Goes through the box overload, so the same camera fit and one-second animation
                // apply.
                workspace.ZoomTo(overallBoundingBox);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms the 3D graphics view to the whole world bounding limits.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public static void ZoomToWorldArea(this IWorkspace workspace)
        {
            // Zooms to the manipulator's world bounding box through the box overload.
            workspace.ZoomTo(workspace.Manipulator.WorldBoundingBox);
        }
    }
}
