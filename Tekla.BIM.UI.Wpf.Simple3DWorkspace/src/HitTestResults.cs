/*
 * Collects the candidates a pick can snap to under the cursor and lets the user step through them
 * one at a time: corner points, edges, arcs, edge and middle points, faces, face points and a
 * mouse point, taken from rebar wires, grid lines or a reference object. Each category is held as
 * an array plus a start position in one shared numbering from 0 to Count - 1, and the constructor
 * fills these in the order it tests its flags. UpdateCurrentResult maps Index onto that numbering
 * and sets the matching properties, Cycle advances Index and refreshes them, and ToPickResult
 * packs whatever is current into a PickResult. Every constructor ends by calling
 * UpdateCurrentResult, so the first candidate is ready before any call to Cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Topology;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    /// <summary>
    /// The candidate arrays and their start positions are fixed once the constructor finishes;
    /// afterwards only Index changes, through Cycle or the Control shortcut in the grid
    /// constructor.
    /// </summary>
    internal sealed class HitTestResults
    {
        /// <summary>
        /// Each category starts as an empty array with start -1, so the range test in
        /// UpdateCurrentResult (-1 &lt;= Index &lt; -1 + 0) can never match and an unfilled
        /// category is skipped without a separate flag.
        /// </summary>
        private readonly Vector3[] cornerPoints = new Vector3[0];
        private readonly int cornerPointsIndex = -1;

        private readonly Segment3[] edges = new Segment3[0];
        private readonly int edgesIndex = -1;

        private readonly Vector3[] edgePoints = new Vector3[0];
        private readonly int edgePointsIndex = -1;

        private readonly Vector3[] edgeMiddlePoints = new Vector3[0];
        private readonly int edgeMiddlePointsIndex = -1;

        private readonly Arc3[] arcs = new Arc3[0];
        private readonly int arcsIndex = -1;

        private readonly Vector3[] arcPoints = new Vector3[0];
        private readonly int arcPointsIndex = -1;

        /// <summary>
        /// Each face is paired with the hit position on it, so selecting a face also yields a face
        /// point.
        /// </summary>
        private readonly Tuple<Plane3, Vector3>[] faces = new Tuple<Plane3, Vector3>[0];
        private readonly int facesIndex = -1;

        private readonly Vector3[] facePoints = new Vector3[0];
        private readonly int facePointsIndex = -1;

        private readonly Vector3[] mousePoints = new Vector3[0];
        private readonly int mousePointsIndex = -1;

        /// <summary>
        /// Only open wires take part, and their edge count picks the branch: more than two keeps
        /// the single nearest edge or arc, exactly two tries for their meeting point, exactly one
        /// takes that edge; the optional clipper keeps culled geometry out of the nearest-edge
        /// search.
        /// </summary>
        public HitTestResults(PickTypes pick, Ray3 hitLine, Vector3? mousePoint, IEnumerable<RebarGeometry> hitTestResults, Clipper clipper = null)
        {
            if (hitTestResults != null)
            {
                // Only the many-edge and one-edge branches compute this, and only they can fill
                // edges, which the corner snapping test below requires.
                Vector3 cornerPoint = new Vector3();
                // Straight segments and arcs from all open wires end up in one flat list.
                var edgesPlacement = hitTestResults.Where(hit => !hit.RebarWire.Closed).SelectMany(hit => hit.RebarWire.Edges, (hit, edge) => edge).ToList();

                if (edgesPlacement.Count > 2)
                {
                    Segment3? edge = new Segment3();
                    EdgeArc3 arc = null;
                    double shortestEdgeDistance = double.MaxValue;
                    foreach (IEdge3 edgePlacement in edgesPlacement)
                    {
                        EdgeLineSegment3 lineSegment = edgePlacement as EdgeLineSegment3;
                        if (lineSegment != null)
                        {
                            // A segment competes by its part inside the clip volume, but the
                            // unclipped segment is what gets stored; storing a line also resets
                            // arc so only one nearest candidate survives, and strict less-than
                            // keeps the first of equally near edges.
                            var clippedSegment = clipper == null ? (Segment3?)lineSegment.Segment : clipper.Clip(lineSegment.Segment);
                            if (clippedSegment != null)
                            {
                                double edgeDistance = DistanceRay3.DistanceTo(hitLine, clippedSegment.Value);
                                if (edgeDistance < shortestEdgeDistance)
                                {
                                    shortestEdgeDistance = edgeDistance;
                                    edge = lineSegment.Segment;
                                    arc = null;
                                }
                            }
                        }
                        else
                        {
                            EdgeArc3 edgeArc = edgePlacement as EdgeArc3;
                            if (edgeArc != null)
                            {
                                // An arc is kept when at least one of its end points survives
                                // culling, and its distance is then measured to the whole arc.
                                if (clipper == null
                                    || !clipper.IsCulled(edgeArc.StartPoint)
                                    || !clipper.IsCulled(edgeArc.EndPoint))
                                {
                                    double edgeDistance = DistanceRay3.DistanceTo(hitLine, edgeArc.Arc);
                                    if (edgeDistance < shortestEdgeDistance)
                                    {
                                        shortestEdgeDistance = edgeDistance;
                                        arc = edgeArc;
                                        edge = null;
                                    }
                                }
                            }
                        }
                    }

                    // The closest point on the winning edge or arc to the pick ray becomes the
                    // edge point and the candidate for corner snapping below.
                    cornerPoint = edge != null ? DistanceSegment3.ClosestPointTo(edge.Value, hitLine) : DistanceArc3.ClosestPointTo(arc.Arc, hitLine);

                    if (pick.HasFlag(PickTypes.Edges))
                    {
                        if (edge != null)
                        {
                            edges = new[] { edge.Value };
                            // Each append records the current Count as the category's start and
                            // then grows Count, so categories are numbered in the order added; for
                            // example, edge at 0, edge point at 1, Count 2.
                            edgesIndex = Count;
                            Count += edges.Length;
                        }
                        if (arc != null)
                        {
                            arcs = new[] { arc.Arc };
                            arcsIndex = Count;
                            Count += arcs.Length;

                            // The arc carries its own point, read back through arcPoints[0] when
                            // the arc slot is selected.
                            arcPoints = new[] { cornerPoint };
                            arcPointsIndex = Count;
                            Count += arcPoints.Length;
                        }
                    }

                    if (pick.HasFlag(PickTypes.EdgePoints))
                    {
                        edgePoints = new[] { cornerPoint };
                        edgePointsIndex = Count;
                        Count += edgePoints.Length;
                    }
                }
                else if (edgesPlacement.Count == 2)
                {
                    // The connecting segment is built from end points only, so an arc is treated
                    // as its straight chord here.
                    Segment3 firstLine = new Segment3(edgesPlacement.ElementAt(0).StartPoint, edgesPlacement.ElementAt(0).EndPoint);
                    Segment3 secondLine = new Segment3(edgesPlacement.ElementAt(1).StartPoint, edgesPlacement.ElementAt(1).EndPoint);
                    Segment3 middle = DistanceSegment3.ShortestSegmentTo(firstLine, secondLine);
                    // The two edges count as meeting when their shortest connector has an Extent
                    // under 16; the connector's Origin is then offered as the corner.
                    if (middle.Extent < 16 && pick.HasFlag(PickTypes.CornerPoints))
                    {
                        cornerPoints = new[] { middle.Origin };
                        cornerPointsIndex = Count;
                        Count += cornerPoints.Length;
                    }
                }

                if (edgesPlacement.Count == 1)
                {
                    // With a single edge, the point on it closest to the pick ray becomes the edge
                    // point and snapping candidate.
                    cornerPoint = DistanceSegment3.ClosestPointTo(new Segment3(edgesPlacement.ElementAt(0).StartPoint, edgesPlacement.ElementAt(0).EndPoint), hitLine);

                    if (pick.HasFlag(PickTypes.Edges))
                    {
                        edges = edgesPlacement.Select(e => new Segment3(e.StartPoint, e.EndPoint)).ToArray();
                        edgesIndex = Count;
                        Count += edges.Length;
                    }

                    if (pick.HasFlag(PickTypes.EdgePoints))
                    {
                        edgePoints = new[] { cornerPoint };
                        edgePointsIndex = Count;
                        Count += edgePoints.Length;
                    }
                }

                // Snaps to a corner when exactly one straight edge was kept and the closest point
                // lies within 4 of either end; the nearer end wins, so ends 3 and 10 away give the
                // negative end.
                if (pick.HasFlag(PickTypes.CornerPoints) && edges.Count() == 1)
                {
                    if (edges[0].NegativeEnd.DistanceTo(cornerPoint) < 4 || edges[0].PositiveEnd.DistanceTo(cornerPoint) < 4)
                    {
                        cornerPoints = edges[0].NegativeEnd.DistanceTo(cornerPoint) < edges[0].PositiveEnd.DistanceTo(cornerPoint) ? new[] { edges[0].NegativeEnd } : new[] { edges[0].PositiveEnd };
                        // The corner is numbered first, so every category already placed moves up
                        // by one: edge 0 and edge point 1 become 1 and 2, with the corner at 0 and
                        // Count 3; mouse points are added later and need no shift.
                        cornerPointsIndex = 0;
                        Count += cornerPoints.Length;
                        if (edgesIndex >= 0)
                        {
                            edgesIndex += cornerPoints.Length;
                        }
                        if (arcsIndex >= 0)
                        {
                            arcsIndex += cornerPoints.Length;
                        }
                        if (arcPointsIndex >= 0)
                        {
                            arcPointsIndex += cornerPoints.Length;
                        }
                        if (edgePointsIndex >= 0)
                        {
                            edgePointsIndex += cornerPoints.Length;
                        }
                    }
                }
            }

            // The mouse point is numbered after all geometric candidates.
            if (pick.HasFlag(PickTypes.MousePoint) && mousePoint != null)
            {
                this.mousePoints = new[] { mousePoint.Value };
                this.mousePointsIndex = Count;
                Count += mousePoints.Length;
            }
            // Index is still 0 here, so the first numbered candidate becomes current.
            UpdateCurrentResult();
        }

        /// <summary>
        /// Two hit grid lines give their crossing, one gives that line with the hit position
        /// projected onto it, and any hit can add the grid plane as a face.
        /// </summary>
        public HitTestResults(PickTypes pick, Ray3? mouseLine, GridHitTestContext hitTestResults)
        {
            if (hitTestResults != null)
            {
                // Each hit line is cast to GridLineSegment, and the number of hit lines decides
                // which branch runs.
                Segment3[] intersections = hitTestResults.GridLines.Select(line => ((GridLineSegment)line).Segment).ToArray();
                if (intersections.Count() == 2)
                {
                    Segment3 firstLine = intersections[0];
                    Segment3 secondLine = intersections[1];
                    Segment3 middle = DistanceSegment3.ShortestSegmentTo(firstLine, secondLine);
                    // Grid lines must truly cross, within 1.0e-3, far tighter than the 16 allowed
                    // for rebar edges.
                    if (middle.Extent < 1.0e-3 && pick.HasFlag(PickTypes.CornerPoints))
                    {
                        cornerPoints = new[] { middle.Origin };
                        cornerPointsIndex = Count;
                        Count += cornerPoints.Length;
                    }
                }

                if (intersections.Count() == 1)
                {
                    // The hit position projected onto the line is the edge point; this local
                    // shadows the field, which is assigned only when EdgePoints is requested.
                    var edgePoints = intersections.Select(line => line.ProjectPoint(hitTestResults.Position)).ToArray();

                    if (pick.HasFlag(PickTypes.Edges))
                    {
                        Segment3 intersection = intersections.ElementAt(0);
                        // The edge is built with its ends swapped, PositiveEnd first, and its
                        // Segment is taken back out.
                        EdgeLineSegment3 edge = new EdgeLineSegment3(intersection.PositiveEnd, intersections.ElementAt(0).NegativeEnd);
                        edges = new[] { edge.Segment };
                        edgesIndex = Count;
                        Count += edges.Length;
                    }

                    if (pick.HasFlag(PickTypes.EdgePoints))
                    {
                        this.edgePoints = edgePoints;
                        edgePointsIndex = Count;
                        Count += this.edgePoints.Length;
                    }
                }

                // The plane comes from the grid plane's own lines rather than the hit lines: both
                // ends of its first line plus one end of its second.
                if (pick.HasFlag(PickTypes.Faces) && hitTestResults.GridLines.Any())
                {
                    var gridLines = hitTestResults.GridPlane.GridLines.ToArray();
                    if (gridLines.Length >= 2)
                    {
                        GridLineSegment firstLine = gridLines[0] as GridLineSegment;
                        Vector3 firstLineEnd1 = firstLine.Segment.PositiveEnd;
                        Vector3 firstLineEnd2 = firstLine.Segment.NegativeEnd;

                        GridLineSegment secondLine = gridLines[1] as GridLineSegment;
                        // If the second line's positive end lies exactly on the first line's
                        // positive end, its negative end is used, so that shared point is not
                        // passed to the plane twice.
                        Vector3 secondLineEnd2 = (secondLine.Segment.PositiveEnd - firstLineEnd1).Length == 0 ? secondLine.Segment.NegativeEnd : secondLine.Segment.PositiveEnd;

                        this.faces = new[] { Tuple.Create(new Tekla.Common.Geometry.Plane3(firstLineEnd1, firstLineEnd2, secondLineEnd2), hitTestResults.Position) };
                        this.facesIndex = Count;
                        Count += this.faces.Length;
                    }
                }
            }

            if (pick.HasFlag(PickTypes.MousePoint) && mouseLine != null)
            {
                // No mouse point is given here, so the point at 1000 along the mouse ray stands
                // for it.
                this.mousePoints = new[] { mouseLine.Value.GetPointAt(1000) };
                this.mousePointsIndex = Count;
                Count += this.mousePoints.Length;
            }

            // Holding Control makes the face slot the starting candidate.
            if(Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                Index = facesIndex;
            }

            UpdateCurrentResult();
        }

        /// <summary>
        /// Each requested flag appends a whole category, so corners, edges and their points can
        /// contribute many entries each.
        /// </summary>
        public HitTestResults(PickTypes pick, Plane3? face, Vector3? facePoint, Vector3? mousePoint, ReferenceObjectHitTestContext hitTestResults)
        {
            if (hitTestResults != null && hitTestResults.ReferenceObject != null)
            {
                if (pick.HasFlag(PickTypes.CornerPoints))
                {
                    this.cornerPoints = hitTestResults.ReferenceObjectCorners.Select(corner => corner.Position).ToArray();
                    this.cornerPointsIndex = Count;
                    Count += this.cornerPoints.Length;
                }
                
                if (pick.HasFlag(PickTypes.Edges))
                {
                    this.edges = hitTestResults.ReferenceObjectEdges.ToArray();
                    this.edgesIndex = Count;
                    Count += this.edges.Length;
                }

                if (pick.HasFlag(PickTypes.EdgePoints))
                {
                    // One edge point per edge, the hit position projected onto it, which lets
                    // UpdateCurrentResult pair each edge with its own point.
                    this.edgePoints = hitTestResults.ReferenceObjectEdges.Select(edge => edge.ProjectPoint((Vector3)hitTestResults.Position)).ToArray();
                    this.edgePointsIndex = Count;
                    Count += this.edgePoints.Length;
                }

                if (pick.HasFlag(PickTypes.EdgeMiddlePoints))
                {
                    // The Origin of each edge serves as its middle point.
                    this.edgeMiddlePoints = hitTestResults.ReferenceObjectEdges.Select(edge => edge.Origin).ToArray();
                    this.edgeMiddlePointsIndex = Count;
                    Count += this.edgeMiddlePoints.Length;
                }

                if (pick.HasFlag(PickTypes.Faces) && face != null)
                {
                    this.faces = new[] { Tuple.Create((Plane3)face, hitTestResults.Position.ToVector3()) };
                    this.facesIndex = Count;
                    Count += this.faces.Length;
                }

                if (pick.HasFlag(PickTypes.FacePoints))
                {
                    // Falls back to the hit position when no separate face point is given.
                    this.facePoints = new[] { facePoint != null ? (Vector3)facePoint : (Vector3)hitTestResults.Position };
                    this.facePointsIndex = Count;
                    Count += this.facePoints.Length;
                }

                if (pick.HasFlag(PickTypes.ReferenceObjects))
                {
                    // The reference object takes no slot in the numbering; once set it appears in
                    // every result whatever Index is.
                    ReferenceObject = hitTestResults.ReferenceObject;
                }
            }

            if (pick.HasFlag(PickTypes.MousePoint) && mousePoint != null)
            {
                this.mousePoints = new[] { mousePoint.Value };
                this.mousePointsIndex = Count;
                Count += this.mousePoints.Length;
            }

            UpdateCurrentResult();
        }

        /// <summary>
        /// Steps to the next candidate and wraps to the first: with Count 3, Index 2 becomes 0;
        /// with no candidates nothing changes.
        /// </summary>
        public void Cycle()
        {
            if (Count > 0)
            {
                Index = (Index + 1) % Count;

                UpdateCurrentResult();
            }
        }

        public PickResult ToPickResult()
        {
            // Each present property ORs its flag into Type, but Point and PointType are shared, so
            // a later block overwrites an earlier one and the mouse point, tested last among
            // points, would win.
            PickResult result = new PickResult();

            if (CornerPoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = CornerPoint;
                result.PointType = PickResultPointType.CornerPoint;
            }

            if (Arc != null)
            {
                result.Type |= PickResultTypes.Arc;
                result.Arc = Arc;
                result.LineType = PickResultLineType.Arc;
            }

            if (ArcPoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = ArcPoint;
                result.PointType = PickResultPointType.EdgePoint;
            }

            if (ArcMiddlePoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = ArcMiddlePoint;
                result.PointType = PickResultPointType.EdgeMiddlePoint;
            }

            if (Edge != null)
            {
                result.Type |= PickResultTypes.LineSegment;
                result.LineSegment = Edge;
                result.LineSegmentType = PickResultLineSegmentType.Edge;
            }

            if (EdgePoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = EdgePoint;
                result.PointType = PickResultPointType.EdgePoint;
            }

            if (EdgeMiddlePoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = EdgeMiddlePoint;
                result.PointType = PickResultPointType.EdgeMiddlePoint;
            }

            if (Face != null)
            {
                result.Type |= PickResultTypes.Plane;
                result.Plane = Face;
                result.PlaneType = PickResultPlaneType.Face;
            }

            if (FacePoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = FacePoint;
                result.PointType = PickResultPointType.FacePoint;
            }

            if (MousePoint != null)
            {
                result.Type |= PickResultTypes.Point;
                result.Point = MousePoint;
                result.PointType = PickResultPointType.MousePoint;
            }

            // Added whatever slot is current, as set by the reference object constructor.
            if (ReferenceObject != null)
            {
                result.Type |= PickResultTypes.ReferenceObject;
                result.ReferenceObject = ReferenceObject;
            }

            return result;
        }

        private void UpdateCurrentResult()
        {
            // Everything is cleared first, so properties from the previous slot never leak into
            // the next.
            CornerPoint = null;
            Edge = null;
            EdgePoint = null;
            EdgeMiddlePoint = null;
            Face = null;
            FacePoint = null;
            MousePoint = null;
            Arc = null;
            ArcPoint = null;
            ArcMiddlePoint = null;

            // Ranges are tested in a fixed order that differs from the numbering order and only
            // one branch runs, so at most a pair is set: edge with edge point, arc with arc point,
            // or face with face point; Index minus the category start gives the array position.
            if (cornerPointsIndex <= Index && Index < cornerPointsIndex + cornerPoints.Length)
            {
                CornerPoint = cornerPoints[Index - cornerPointsIndex];
            }
            else if (edgesIndex <= Index && Index < edgesIndex + edges.Length)
            {
                // An edge is reported together with its own edge point (one per edge), or with the
                // single edge point when there is one; without edge points this slot yields nothing.
                if (edgePoints.Count() > 0)
                {
                    Edge = edges[Index - edgesIndex];
                    // With three edges and three edge points, the third edge slot pairs edge 2
                    // with point 2; with three edges and one point, all share point 0.
                    EdgePoint = edgePoints.Length == edges.Length ? edgePoints[Index - edgesIndex] : edgePoints[0];
                }
            }
            else if (edgeMiddlePointsIndex <= Index && Index < edgeMiddlePointsIndex + edgeMiddlePoints.Length)
            {
                EdgeMiddlePoint = edgeMiddlePoints[Index - edgeMiddlePointsIndex];
            }
            else if (arcsIndex <= Index && Index < arcsIndex + arcs.Length)
            {
                Arc = arcs[Index - arcsIndex];
                // Only the rebar constructor fills arcs, with at most one arc and one arc point,
                // so the point is always read from position 0.
                ArcPoint = arcPoints[0];
            }
            else if (facesIndex <= Index && Index < facesIndex + faces.Length)
            {
                // The face and the hit position stored with it become current together.
                Face = faces[Index - facesIndex].Item1;
                FacePoint = faces[Index - facesIndex].Item2;
            }
            else if (facePointsIndex <= Index && Index < facePointsIndex + facePoints.Length)
            {
                FacePoint = facePoints[Index - facePointsIndex];
            }
            else if (Count < 2 && edgePointsIndex <= Index && Index < edgePointsIndex + edgePoints.Length)
            {
                // Edge points and mouse points are shown on their own only when they are the sole
                // candidate, Count below 2; with more candidates their slots set no property here,
                // and edge points reach the result through the edge branch instead.
                EdgePoint = edgePoints[Index - edgePointsIndex];
            }
            else if (Count < 2 && mousePointsIndex <= Index && Index < mousePointsIndex + mousePoints.Length)
            {
                MousePoint = mousePoints[Index - mousePointsIndex];
            }
        }

        /// <summary>
        /// Position of the current candidate in the shared numbering; starts at 0.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// Total of numbered candidates across all categories; the reference object is not counted.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// The current candidate, recomputed by UpdateCurrentResult; null means the current slot
        /// holds nothing of that kind.
        /// </summary>
        public Vector3? CornerPoint { get; private set; }
        public Arc3? Arc { get; private set; }
        public Vector3? ArcPoint { get; private set; }
        public Vector3? ArcMiddlePoint { get; private set; }
        public Segment3? Edge { get; private set; }
        public Vector3? EdgePoint { get; private set; }
        public Vector3? EdgeMiddlePoint { get; private set; }
        public Plane3? Face { get; private set; }
        public Vector3? FacePoint { get; private set; }
        public Vector3? MousePoint { get; private set; }
        public ReferenceObject ReferenceObject { get; private set; }
    }
}
