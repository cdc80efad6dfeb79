/*
 * Measures the gap between two picked faces, but only when their normals are equal or opposite.
 * GetMeasurementPoints projects the point picked on the second face onto the first plane, and the
 * measurement runs from that foot to the picked point. The rendering override adds the alignment
 * markers only in the final state, and the markers also project the first picked point onto the
 * second plane.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsFaceFace : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsFaceFace()
            : base(PickTypes.Faces, PickTypes.Faces)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // The start pick and the end pick must both carry a plane.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }
            Plane3 firstPlane = (Plane3)startPick.Plane;
            Plane3 secondPlane = (Plane3)endPick.Plane;

            measureStart = Vector3.Zero;
            measureEnd = Vector3.Zero;

            // Parallelism is tested with exact Equals on the normals. Faces that are not parallel
            // yield false, with both points left at zero.
            if(firstPlane.Normal.Equals(secondPlane.Normal) || firstPlane.Normal.Equals(-secondPlane.Normal))
            {
                // Example: planes z=0 and z=4 with the end pick at (1,2,4) give measureStart
                // (1,2,0) and measureEnd (1,2,4), a length of 4.
                Vector3 pickedPoint = (Vector3)endPick.Point;
                Line3 perp = new Line3(pickedPoint, firstPlane.Normal);
                Vector3 pointOnPlane = (Vector3)IntersectionPlane3.IntersectionWith(firstPlane, perp);

                measureStart = pointOnPlane;
                measureEnd = pickedPoint;
                return true;
            }
            return false;
        }

        protected override IEnumerable<Segment3> Get3DGraphics(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            List<Segment3> segments = new List<Segment3>();

            // The base graphics come first, and the alignment indicator is appended after them.
            segments.AddRange(base.Get3DGraphics(measureStart, measureEnd, startPick, endPick, state));
                
            // In any state other than Final, the markers are not added here.
            if(state == MeasurementGraphicsState.Final)
                segments.AddRange(Get3DGraphicsAlignmentIndicator(measureStart, measureEnd, startPick, endPick, state));
            
            return segments;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            return new List<Segment3>(GraphicsHelper.GenerateDottedLine(startPick.Point.Value, measureStart));
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            List<Segment3> segments = new List<Segment3>();

            Plane3 secondPlane = (Plane3)endPick.Plane;
            Vector3 firstPoint = (Vector3)startPick.Point;
            // The first picked point is projected onto the second plane so that a marker can sit
            // at each face.
            Line3 perp = new Line3(firstPoint, secondPlane.Normal);
            Vector3 pointOnPlane = (Vector3)IntersectionPlane3.IntersectionWith(secondPlane, perp);

            // One square uses the first pick, the foot and the end point. The other uses the foot,
            // the end point and the first pick's projection on the second face.
            segments.AddRange(GraphicsHelper.GenerateRightAngleSquare(firstPoint, measureStart, measureEnd));
            segments.AddRange(GraphicsHelper.GenerateRightAngleSquare(measureStart, measureEnd, pointOnPlane));
            
            return segments;
        }
    }
}
