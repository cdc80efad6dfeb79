/*
 * Measures from a picked edge to a picked point by moving the start onto the edge's line, at the
 * foot of the perpendicular dropped from the point, so the measure line meets the edge at a right
 * angle. GetMeasurementPoints computes that foot and throws for pick pairs that CanCreateGraphics
 * refuses. The extension-line and alignment-indicator overrides take the computed points back and
 * rebuild their geometry from the same start segment.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsEdgePoint : MeasurementGraphicsProvider
    {
        /// <summary>
        /// Gives the base class Edges and Points, in the start-then-end order that
        /// CanCreateGraphics checks with LineSegment on the start pick and Point on the end pick.
        /// </summary>
        public MeasurementGraphicsEdgePoint()
            : base(PickTypes.Edges, PickTypes.Points)
        { }

        /// <summary>
        /// The end pick must carry a point but not a plane, and a projected point is refused even
        /// though the constructor lists mouse points.
        /// </summary>
        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.LineSegment)
                && endPick.Type.HasFlag(PickResultTypes.Point)
                && !endPick.PointType.HasFlag(PickResultPointType.MousePoint)
                && !endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            // Unsupported pairs throw rather than return false, so callers should test
            // CanCreateGraphics before asking for points.
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            Segment3 start = (Segment3)startPick.LineSegment;
            measureEnd = endPick.Point.Value;

            Vector3 inferred; // Direction for measure line

            // Projected point will be either the positive, or negative end
            Vector3 checkA = start.PositiveEnd - measureEnd;
            // Picks the segment end nearer the point, and a tie goes to the positive end; inferred
            // runs from the far end toward that nearer end.
            if(checkA.Length > (start.NegativeEnd - measureEnd).Length)
            {
                inferred = start.NegativeEnd - start.PositiveEnd;
                measureStart = start.NegativeEnd;
            }
            else
            {
                inferred = start.PositiveEnd - start.NegativeEnd;
                measureStart = start.PositiveEnd;
            }

            UnitVector3 inferredFromPick;
            Vector3 vsub = measureEnd - measureStart;

            // If the picked point sits exactly on the chosen end, vsub has no direction and
            // normalization fails, so the method returns false with measureStart left at that end.
            if(vsub.TryGetNormalized(out inferredFromPick))
            {
                UnitVector3 normInferred = inferred.GetNormalized();

                // Example: NegativeEnd (0,0,0), PositiveEnd (10,0,0), point (12,5,0) gives
                // measureStart (10,0,0), inferred (10,0,0), vsub (2,5,0), dot 20, projection
                // 0.2·(10,0,0) = (2,0,0), so measureStart becomes (12,0,0).
                if(!inferredFromPick.Equals(normInferred))
                {
                    double dot = (measureEnd - measureStart).Dot(inferred);
                    // This is the component of vsub along the edge, dot/|inferred|² times
                    // inferred. A negative dot, for a point beside the segment's interior, moves
                    // the start back toward the far end.
                    Vector3 projection = (dot / Math.Pow(inferred.Length, 2)) * inferred;
                    measureStart += projection;
                }

                return true;
            }
            return false;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            List<Segment3> segments = new List<Segment3>();

            Segment3 start = (Segment3)(startPick.LineSegment);
            Vector3 pickedPointOnStart;

            Vector3 check = start.Origin - measureStart;
            // The dotted extension is drawn only when the foot is farther from the segment's
            // Origin than its Extent; otherwise the list stays empty.
            if(check.Length > start.Extent)
            {
                Vector3 projCheck = start.PositiveEnd - measureStart;
                // The dotted line runs from the segment end nearer the foot, with a tie going to
                // the positive end.
                pickedPointOnStart = projCheck.Length > (start.NegativeEnd - measureStart).Length ? start.NegativeEnd : start.PositiveEnd;

                segments.AddRange(GraphicsHelper.GenerateDottedLine(pickedPointOnStart, measureStart));
            }
            return segments;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            Vector3 posEnd = startPick.LineSegment.Value.PositiveEnd;
            Vector3 negEnd = startPick.LineSegment.Value.NegativeEnd;
            Vector3 check = measureStart - posEnd;
            // Here a tie in distance picks the negative end, and the marker is built from that
            // end, the foot and the picked point, in that order.
            Vector3 pointOnSegment = check.Length < (measureStart - negEnd).Length ? posEnd : negEnd;

            return GraphicsHelper.GenerateRightAngleSquare(pointOnSegment, measureStart, measureEnd);
        }
    }
}
