/*
 * Measures from a plain picked point to a picked edge, mirroring the edge-to-point case with the
 * roles swapped. The point stays as measureStart, and measureEnd is slid along the edge's line to
 * the foot of the perpendicular from the point. The drawing overrides rebuild the nearest segment
 * end from the end pick's segment.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsPointEdge : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsPointEdge()
            : base(PickTypes.GeometryPoints, PickTypes.Edges)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // The start pick must be a bare point with no segment or plane, and the end pick must
            // carry a segment.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Point)
                && !startPick.Type.HasFlag(PickResultTypes.LineSegment)
                && !startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.LineSegment);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            Segment3 end = (Segment3)endPick.LineSegment;
            measureStart = startPick.Point.Value;

            Vector3 inferred; // Direction for measure line

            // Projected point will be either the positive, or negative end
            Vector3 checkA = end.PositiveEnd - measureStart;
            // The segment end nearer the point becomes measureEnd, with a tie going to the
            // positive end; inferred points from the far end toward it.
            if(checkA.Length > (end.NegativeEnd - measureStart).Length)
            {
                inferred = end.NegativeEnd - end.PositiveEnd;
                measureEnd = end.NegativeEnd;
            }
            else
            {
                inferred = end.PositiveEnd - end.NegativeEnd;
                measureEnd = end.PositiveEnd;
            }

            UnitVector3 inferredFromPick;
            Vector3 vsub = measureStart - measureEnd;

            // A point lying exactly on the chosen end cannot be normalized, so false is returned.
            if(vsub.TryGetNormalized(out inferredFromPick))
            {
                UnitVector3 normInferred = inferred.GetNormalized();

                if(!inferredFromPick.Equals(normInferred))
                {
                    // Example: NegativeEnd (0,0,0), PositiveEnd (10,0,0), point (12,5,0) give
                    // measureEnd (10,0,0), dot (2,5,0)·(10,0,0) = 20, and a shift of (2,0,0),
                    // ending at (12,0,0).
                    double dot = (measureStart - measureEnd).Dot(inferred);
                    Vector3 projection = (dot / Math.Pow(inferred.Length, 2)) * inferred;
                    measureEnd += projection;
                }

                return true;
            }
            return false;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            List<Segment3> segments = new List<Segment3>();

            Segment3 start = (Segment3)(endPick.LineSegment);
            Vector3 pickedPointOnStart;

            Vector3 check = start.Origin - measureEnd;
            // The dotted extension is drawn only when the foot lies farther from the segment's
            // Origin than its Extent.
            if(check.Length > start.Extent)
            {
                Vector3 projCheck = start.PositiveEnd - measureStart;
                // The end is chosen by its distance to measureStart, the picked point, with a tie
                // going to the positive end, and the line runs from it to the foot.
                pickedPointOnStart = projCheck.Length > (start.NegativeEnd - measureStart).Length ? start.NegativeEnd : start.PositiveEnd;

                segments.AddRange(GraphicsHelper.GenerateDottedLine(pickedPointOnStart, measureEnd));
            }
            return segments;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            Vector3 posEnd = endPick.LineSegment.Value.PositiveEnd;
            Vector3 negEnd = endPick.LineSegment.Value.NegativeEnd;
            Vector3 check = measureStart - posEnd;
            // A tie picks the negative end, and the marker takes that end, the foot, and then the
            // picked point.
            Vector3 pointOnSegment = check.Length < (measureStart - negEnd).Length ? posEnd : negEnd;

            return GraphicsHelper.GenerateRightAngleSquare(pointOnSegment, measureEnd, measureStart);
        }
    }
}
