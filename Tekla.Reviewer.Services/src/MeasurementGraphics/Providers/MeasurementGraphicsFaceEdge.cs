/*
 * Measures from a picked face to a picked edge that does not cut the face. GetMeasurementPoints
 * drops a line along the face normal from each segment end onto the plane and keeps the end that
 * lies closer to the plane. The extension line and right-angle marker both start from the point
 * picked on the face.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsFaceEdge : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsFaceEdge()
            : base(PickTypes.Faces, PickTypes.Edges)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // The start pick must carry a plane and the end pick a line segment.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.LineSegment);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            var firstPick = (Plane3)startPick.Plane;
            var secondPick = (Segment3)endPick.LineSegment;

            // When the segment touches or crosses the face, no distance exists, so both points are
            // zeroed and false is returned.
            if(IntersectionPlane3.Intersects(firstPick, secondPick))
            {
                measureStart = measureEnd = Vector3.Zero;
                return false;
            }

            // Each segment end is projected onto the plane along its normal, and the length of
            // that projection is the end's distance to the face.
            Line3 PerpendicularPositivePoint = new Line3(secondPick.PositiveEnd, firstPick.Normal);
            Vector3 PositiveOnPlane = (Vector3)IntersectionPlane3.IntersectionWith(firstPick, PerpendicularPositivePoint);
            double PositiveToLine = (secondPick.PositiveEnd - PositiveOnPlane).Length;

            Line3 PerpendicularNegativePoint = new Line3(secondPick.NegativeEnd, firstPick.Normal);
            Vector3 NegativeOnPlane = (Vector3)IntersectionPlane3.IntersectionWith(firstPick, PerpendicularNegativePoint);
            double NegativeToLine = (secondPick.NegativeEnd - NegativeOnPlane).Length;

            // Example: plane z=0 with ends (0,0,3) and (4,0,5) gives distances 3 and 5, so the
            // measure runs from (0,0,0) to (0,0,3).
            if(PositiveToLine < NegativeToLine)
            {
                measureStart = PositiveOnPlane;
                measureEnd = secondPick.PositiveEnd;
            }
            else if(PositiveToLine > NegativeToLine)
            {
                measureStart = NegativeOnPlane;
                measureEnd = secondPick.NegativeEnd;
            }
            else
            {
                // Equal distances mean the segment is parallel to the face, so its Origin is
                // projected instead of either end.
                Line3 perp = new Line3(secondPick.Origin, firstPick.Normal);
                Vector3 segmentPoint = (Vector3)IntersectionPlane3.IntersectionWith(firstPick, perp);

                measureStart = segmentPoint;
                measureEnd = secondPick.Origin;
            }
            return true;
        }
        
        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            // The dotted line joins the spot clicked on the face to the foot of the measurement on
            // that plane.
            return new List<Segment3>(GraphicsHelper.GenerateDottedLine(startPick.Point.Value, measureStart));
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            // The marker is built from the clicked face point, the foot and the segment point, in
            // that order.
            return new List<Segment3>(GraphicsHelper.GenerateRightAngleSquare(startPick.Point.Value, measureStart, measureEnd));
        }
    }
}
