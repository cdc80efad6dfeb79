/*
 * Measures from a picked face to a plain picked point by dropping a perpendicular from the point
 * onto the face's plane. GetMeasurementPoints sets the point as measureEnd and the foot as
 * measureStart. The drawing overrides add a dotted line from the clicked face spot to the foot,
 * plus a right-angle marker.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsFacePoint : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsFacePoint()
            : base(PickTypes.Faces, PickTypes.Points)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // The end pick must be a bare point, so picks that also carry an edge or a plane go to
            // other providers.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.Point)
                && !endPick.Type.HasFlag(PickResultTypes.LineSegment)
                && !endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            Vector3 pickedPoint = (Vector3)endPick.Point;
            measureEnd = pickedPoint;

            Plane3 firstPlane = (Plane3)startPick.Plane;

            // Line perpendiculair to plane through point
            Line3 perpendiduclair = new Line3(pickedPoint, firstPlane.Normal);

            // A line along the plane's normal is tested for an intersection before it is used. If
            // the test fails, the start falls back to the point clicked on the face.
            if(IntersectionPlane3.Intersects(firstPlane, perpendiduclair))
            {
                Vector3 pointOnPlane = (Vector3)IntersectionPlane3.IntersectionWith(firstPlane, perpendiduclair);
                measureStart = pointOnPlane;
            }
            else
            {
                measureStart = startPick.Point.Value;
            }

            // The method returns true for every accepted pair, including the fallback case.
            return true;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            List<Segment3> segments = new List<Segment3>();

            Vector3 startPoint = (Vector3)startPick.Point;

            //Only projected dotted line when project differs from direct selection
            Vector3 check = measureStart - startPick.Point.Value;
            // Any nonzero gap passes the double.Epsilon test, so the dotted line is skipped only
            // when the foot equals the clicked face point exactly.
            if(check.Length >= double.Epsilon)
                segments.AddRange(GraphicsHelper.GenerateDottedLine(startPoint, measureStart));

            return segments;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            Vector3 firstPoint = startPick.Point.Value;

            // The marker is built from the clicked face point, the foot and the picked point, in
            // that order.
            return new List<Segment3>(GraphicsHelper.GenerateRightAngleSquare(firstPoint, measureStart, measureEnd));
        }
    }
}
