/*
 * Measures from a picked edge to a picked face. The edge's ends are dropped onto the face plane
 * along its normal and the nearer end is measured, while the base class draws the dimension. The
 * extension line and right-angle marker here link the foot on the plane to the point picked on the
 * face.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Reviewer.MeasurementGraphics;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsEdgeFace : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsEdgeFace()
            : base(PickTypes.LineSegments, PickTypes.Planes)
        {
        }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            return base.CanCreateGraphics(startPick, endPick) && startPick.Type.HasFlag(PickResultTypes.LineSegment) && endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            // Null picks also fail this check, so they surface as this exception.
            if (!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            var startLine = startPick.LineSegment.Value;
            var endPlane = endPick.Plane.Value;

            // An edge that touches or crosses the face has no single distance, so returning false
            // makes the base class draw the illegal-pick graphics.
            if (endPlane.Intersects(startLine))
            {
                measureStart = measureEnd = Vector3.Zero;
                return false;
            }

            // sp1 and sp2 are the feet of the perpendiculars from the two ends, so the lengths
            // below are end-to-plane distances.
            var startLn1 = new Line3(startLine.PositiveEnd, endPlane.Normal);
            var sp1 = endPlane.IntersectionWith(startLn1).Value;

            var startLn1Vect = startLine.PositiveEnd - sp1;
            var startLn1Dist = startLn1Vect.Length;

            var startLine2 = new Line3(startLine.NegativeEnd, endPlane.Normal);
            var sp2 = endPlane.IntersectionWith(startLine2).Value;

            var startLn2Dist = (startLine.NegativeEnd - sp2).Length;

            // For example, the plane z = 0 with ends at (0,0,2) and (1,0,5) gives distances 2 and
            // 5, so (0,0,2) to (0,0,0) is measured.
            if (startLn1Dist < startLn2Dist)
            {
                measureStart = startLine.PositiveEnd;
                measureEnd = sp1;
            }
            else if (startLn1Dist > startLn2Dist)
            {
                measureStart = startLine.NegativeEnd;
                measureEnd = sp2;
            }
            else
            {
                // Only exactly equal distances reach here, as for an edge parallel to the face,
                // and then the measurement starts from the picked point on the edge.
                measureStart = startPick.Point.Value;

                var endFace = endPick.Plane.Value;
                var endFaceNorm = new Line3(measureStart, endFace.Normal);

                if (endFace.Intersects(endFaceNorm))
                {
                    var eNorm = endFace.IntersectionWith(endFaceNorm).Value;
                    measureEnd = eNorm;
                }
                else
                {
                    measureEnd = endPick.Point.Value;
                }
            }

            return true;
        }

        #region 3D Segments And Theirs Specific Implementations

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            // Dotted line from the foot on the plane to the picked face point.
            return new List<Segment3>(GraphicsHelper.GenerateDottedLine(measureEnd, endPick.Point.Value));
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            return new List<Segment3>(GraphicsHelper.GenerateRightAngleSquare(measureStart, measureEnd, endPick.Point.Value));
        }

        #endregion
    }
}
