using System;
using System.Collections.Generic;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Reviewer.MeasurementGraphics;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    /// <summary>
    /// Measures between two picked edges: the closest points for skew edges, or a perpendicular
    /// from the end pick for parallel edges.
    /// </summary>
    internal sealed class MeasurementGraphicsEdgeEdge : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsEdgeEdge()
            : base(PickTypes.LineSegments, PickTypes.LineSegments)
        {
        }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // Both picks must carry the Edge flag, so LineSegment.Value can be read below.
            return base.CanCreateGraphics(startPick, endPick) && startPick.Type.HasFlag(PickResultTypes.LineSegment) && endPick.Type.HasFlag(PickResultTypes.LineSegment);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if (startPick == null) throw new ArgumentNullException("startPick");
            if (endPick == null) throw new ArgumentNullException("endPick");
            if (!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            var startLine = startPick.LineSegment.Value;
            var endLine = endPick.LineSegment.Value;

            // 1. LineSegments are equal or no points can be picked:
            if (startLine.Equals(endLine))
            {
                // A segment measured against itself has no distance; the pick points are returned
                // only so the out values are set.
                measureStart = startPick.Point.Value;
                measureEnd = endPick.Point.Value;
                return false;
            }

            // 2. Edges are parallel!
            if ((Math.Abs(Math.Abs(startLine.Direction.Dot(endLine.Direction)) - 1) < 1.0e-8))
            {
                // 2.1 The Edges are in line and not identical:
                if (startLine.IsInLine(endLine))
                {
                    // Collinear segments that touch or overlap are invalid. Collinear segments
                    // with a gap fall through to ClosestPoints, which measures across the gap.
                    if (DistanceSegment3.DistanceTo(startLine, endLine) < double.Epsilon)
                    {
                        measureStart = startPick.Point.Value;
                        measureEnd = endPick.Point.Value;
                        return false;
                    }
                }
                // 2.2 The Edges are really parallel and not in line:
                else
                {
                    // We want to measure the shortest distance between the edges, so we have to get the outer point:
                    measureEnd = endPick.Point.Value;

                    // Now let's get the Edge the point is being projected onto:
                    Vector3 mPrjDir;
                    // The direction points from the farther end toward the nearer one. Since the
                    // projection formula only uses the direction up to a scale factor, the foot
                    // point is the same either way.
                    if ((startLine.PositiveEnd - measureEnd).Length > (startLine.NegativeEnd - measureEnd).Length)
                    {
                        mPrjDir = startLine.NegativeEnd - startLine.PositiveEnd;
                    }
                    else
                    {
                        mPrjDir = startLine.PositiveEnd - startLine.NegativeEnd;
                    }

                    // ..and get our end point:
                    var mPrjStartPnt = measureEnd - startLine.PositiveEnd;
                    var mPrjDot = mPrjStartPnt.Dot(mPrjDir);
                    // Vector projection (d·v / |v|²)·v. For example, with v = (2,0,0) and d =
                    // (1,3,0) the result is (1,0,0), so the perpendicular foot lies 1 along the
                    // edge.
                    var mPrjVector = ((mPrjDot) / (Math.Pow(mPrjDir.Length, 2))) * mPrjDir;

                    // The foot may fall outside the segment, because the projection is onto the
                    // infinite line.
                    measureStart = startLine.PositiveEnd + mPrjVector;
                    return true;
                }
            }

            // 3. At this point we should really be done:
            startLine.ClosestPoints(endLine, out measureStart, out measureEnd);
            // ClosestPoints gives the shortest connection for skew or intersecting edges.
            return true;
        }

        #region 3D Segments And Theirs Specific Implementations

        protected override IEnumerable<Segment3> Get3DGraphics(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            var brickGraphics3D = new List<Segment3>();
            brickGraphics3D.AddRange(base.Get3DGraphics(measureStart, measureEnd, startPick, endPick, state));

            // Final gets the right-angle marks here as well, although the base leaves them out for
            // that state.
            if (state == MeasurementGraphicsState.Final)
            {
                brickGraphics3D.AddRange(Get3DGraphicsAlignmentIndicator(measureStart, measureEnd, startPick, endPick, state));
            }

            return brickGraphics3D;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            var startLine = startPick.LineSegment.Value;
            var endLine = endPick.LineSegment.Value;

            var brickGraphics3D = new List<Segment3>();
            // Only edges that are parallel but not collinear get the dotted line from the start
            // pick to the projected foot.
            if (startLine.IsParallel(endLine))
            {
                if (!startLine.IsInLine(endLine))
                {
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateDottedLine(startPick.Point.Value, measureStart));
                }
            }

            return brickGraphics3D;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            var startLine = startPick.LineSegment.Value;
            var endLine = endPick.LineSegment.Value;

            var brickGraphics3D = new List<Segment3>();
            if (startLine.IsParallel(endLine))
            {
                if (!startLine.IsInLine(endLine))
                {
                    // We need the perpendicular point on the startLine, so we'll:
                    // 1. Selecte which one end point of the line to use
                    var plPnt = startPick.Point.Value;
                    var pl = startPick.LineSegment.Value;
                    var plPlDist = plPnt - pl.PositiveEnd;
                    var plDist = plPlDist.Length;
                    var plPlDist2 = plPnt - pl.NegativeEnd;
                    var plDist2 = plPlDist2.Length;

                    // The edge end nearer to the start pick is used; on a tie the positive end is
                    // taken.
                    var plEnd = plDist > plDist2 ? pl.NegativeEnd : pl.PositiveEnd;

                    // 2. Build a line from the second measurement end
                    var mLine = new Line3(measureEnd, pl.Direction);

                    // ... which we can project the start end point of the first line onto
                    var mLineStartPrj = plEnd.Project(mLine);

                    // In the end we want two perpendicular points, to parallel lines
                    // plEnd is our point on the line (start of first measurement)
                    // measureStart is the second point on the first line that starts the second measurement
                    // mLineStartPrj is the projected point on the second line of measurement
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateRightAngleSquare(plEnd, measureStart, measureEnd));
                    // The two squares mark the right angles at both ends of the measurement
                    // between the parallel lines.
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateRightAngleSquare(measureStart, measureEnd, mLineStartPrj));
                }
            }

            return brickGraphics3D;
        }

        #endregion
    }
}
