/*
 * Gathers the snap candidates from one hit test into a single indexed list and shows one of them
 * at a time as a pick result. The constructor appends each kind of candidate that the pick flags
 * ask for, in a fixed order: corners, edges, edge points, edge middle points, faces, face points,
 * then the mouse point. For each kind it records a start offset and grows Count.
 * UpdateCurrentResult maps Index back onto one kind and fills the matching property. Cycle moves
 * to the next candidate, and ToPickResult turns the current properties into a PickResult.
 * ReferenceObject is set once in the constructor and cycling never changes it.
 */
using System;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.Services
{
    internal sealed class HitTestResults
    {
        /// <summary>
        /// Every candidate array starts empty with a start offset of -1, so a kind that was not
        /// requested has an empty range that no Index can fall into.
        /// </summary>
        private readonly Vector3[] cornerPoints = new Vector3[0];
        private readonly int cornerPointsIndex = -1;
        private readonly Segment3[] edges = new Segment3[0];
        private readonly int edgesIndex = -1;
        private readonly Vector3[] edgePoints = new Vector3[0];
        private readonly int edgePointsIndex = -1;
        private readonly Vector3[] edgeMiddlePoints = new Vector3[0];
        private readonly int edgeMiddlePointsIndex = -1;
        private readonly Tuple<Plane3, Vector3>[] faces = new Tuple<Plane3, Vector3>[0];
        private readonly int facesIndex = -1;
        private readonly Vector3[] facePoints = new Vector3[0];
        private readonly int facePointsIndex = -1;
        private readonly Vector3[] mousePoints = new Vector3[0];
        private readonly int mousePointsIndex = -1;

        public HitTestResults(PickTypes pick, Plane3? face, Vector3? facePoint, Vector3? mousePoint, ReferenceObjectHitTestContext hitTestResults)
        {
            // Geometry candidates come only from a hit on a reference object; the mouse point
            // further down is added even when nothing was hit.
            if (hitTestResults != null && hitTestResults.ReferenceObject != null)
            {
                if (pick.HasFlag(PickTypes.CornerPoints))
                {
                    cornerPoints = hitTestResults.ReferenceObjectCorners.Select(corner => corner.Position).ToArray();
                    // The start offset is Count before appending. For example, 4 corners followed
                    // by 3 edges put the corners at 0 to 3 and the edges at 4 to 6, leaving Count
                    // at 7.
                    cornerPointsIndex = Count;
                    Count += cornerPoints.Length;
                }

                if (pick.HasFlag(PickTypes.Edges))
                {
                    edges = hitTestResults.ReferenceObjectEdges.ToArray();
                    edgesIndex = Count;
                    Count += edges.Length;
                }

                if (pick.HasFlag(PickTypes.EdgePoints))
                {
                    // Projects the hit position onto each edge, clamped to the segment, so this
                    // array has one point per edge, the same length as edges.
                    edgePoints = hitTestResults.ReferenceObjectEdges.Select(edge => ProjectPointOnLineSegment((Vector3)hitTestResults.Position, edge)).ToArray();
                    edgePointsIndex = Count;
                    Count += edgePoints.Length;
                }

                if (pick.HasFlag(PickTypes.EdgeMiddlePoints))
                {
                    // Takes each edge's Origin as its point.
                    edgeMiddlePoints = hitTestResults.ReferenceObjectEdges.Select(edge => edge.Origin).ToArray();
                    edgeMiddlePointsIndex = Count;
                    Count += edgeMiddlePoints.Length;
                }

                // A face is added only when the caller supplies the plane. It is paired with the
                // hit position so that selecting the face also yields a face point.
                if (pick.HasFlag(PickTypes.Faces) && face.HasValue)
                {
                    faces = new Tuple<Plane3, Vector3>[1]
                                {
                                    Tuple.Create(face.Value, hitTestResults.Position.ToVector3())
                                };
                    facesIndex = Count;
                    Count += faces.Length;
                }

                if (pick.HasFlag(PickTypes.FacePoints))
                {
                    // Uses the hit position when the caller gives no face point, so this kind
                    // always adds exactly one candidate.
                    facePoints = new[] { facePoint ?? (Vector3)hitTestResults.Position };
                    facePointsIndex = Count;
                    Count += facePoints.Length;
                }

                if (pick.HasFlag(PickTypes.ReferenceObjects))
                {
                    ReferenceObject = hitTestResults.ReferenceObject;
                }
            }

            // Needs only a mouse point and no hit, so with no reference object under the cursor
            // this can be the only candidate.
            if (pick.HasFlag(PickTypes.MousePoint) && mousePoint.HasValue)
            {
                mousePoints = new[] { mousePoint.Value };
                mousePointsIndex = Count;
                Count += mousePoints.Length;
            }

            // Index starts at 0, so the first requested kind that has entries is shown first.
            UpdateCurrentResult();
        }

        /// <summary>
        /// Wraps around: with Count 3, Index goes 0, 1, 2, 0. When Count is 0 nothing changes,
        /// which avoids a modulo by zero.
        /// </summary>
        public void Cycle()
        {
            if (Count > 0)
            {
                Index = (Index + 1) % Count;
                UpdateCurrentResult();
            }
        }

        /// <summary>
        /// Type gathers one flag per property that is set. Each point kind writes the same Point
        /// and PointType fields, so when several are set the one checked last wins. For example, a
        /// selected face sets Plane and then FacePoint, giving Type Plane|Point with PointType
        /// FacePoint.
        /// </summary>
        public PickResult ToPickResult()
        {
            var pickResult = new PickResult();

            if (CornerPoint.HasValue)
            {
                pickResult.Type |= PickResultTypes.Point;
                pickResult.Point = CornerPoint;
                pickResult.PointType = PickResultPointType.CornerPoint;
            }

            if (Edge.HasValue)
            {
                pickResult.Type |= PickResultTypes.LineSegment;
                pickResult.LineSegment = Edge;
                pickResult.LineSegmentType = PickResultLineSegmentType.Edge;
            }

            if (EdgePoint.HasValue)
            {
                pickResult.Type |= PickResultTypes.Point;
                pickResult.Point = EdgePoint;
                pickResult.PointType = PickResultPointType.EdgePoint;
            }

            if (EdgeMiddlePoint.HasValue)
            {
                pickResult.Type |= PickResultTypes.Point;
                pickResult.Point = EdgeMiddlePoint;
                pickResult.PointType = PickResultPointType.EdgeMiddlePoint;
            }

            if (Face.HasValue)
            {
                pickResult.Type |= PickResultTypes.Plane;
                pickResult.Plane = Face;
                pickResult.PlaneType = PickResultPlaneType.Face;
            }

            if (FacePoint.HasValue)
            {
                pickResult.Type |= PickResultTypes.Point;
                pickResult.Point = FacePoint;
                pickResult.PointType = PickResultPointType.FacePoint;
            }

            if (MousePoint.HasValue)
            {
                pickResult.Type |= PickResultTypes.Point;
                pickResult.Point = MousePoint;
                pickResult.PointType = PickResultPointType.MousePoint;
            }

            // The reference object is added to every result, whatever the Index, once the
            // ReferenceObjects flag was requested.
            if (ReferenceObject != null)
            {
                pickResult.Type |= PickResultTypes.ReferenceObject;
                pickResult.ReferenceObject = ReferenceObject;
            }

            return pickResult;
        }

        public int Index { get; private set; }

        public int Count { get; private set; }
        
        public Vector3? CornerPoint { get; private set; }
        public Segment3? Edge { get; private set; }
        public Vector3? EdgePoint { get; private set; }
        public Vector3? EdgeMiddlePoint { get; private set; }
        public Plane3? Face { get; private set; }
        public Vector3? FacePoint { get; private set; }
        public Vector3? MousePoint { get; private set; }
        public ReferenceObject ReferenceObject { get; private set; }

        /// <summary>
        /// Clears every geometry property and then fills only those of the first range that
        /// contains Index. ReferenceObject is not cleared because it does not take part in cycling.
        /// </summary>
        private void UpdateCurrentResult()
        {
            CornerPoint = null;
            Edge = null;
            EdgePoint = null;
            EdgeMiddlePoint = null;
            Face = null;
            FacePoint = null;
            MousePoint = null;

            if (cornerPointsIndex <= Index && Index < cornerPointsIndex + cornerPoints.Length)
            {
                CornerPoint = cornerPoints[Index - cornerPointsIndex];
            }
            else if (edgesIndex <= Index && Index < edgesIndex + edges.Length)
            {
                Edge = edges[Index - edgesIndex];
                if (edgePoints.Count() > 0)
                {
                    // Edge point is just projection of hit test position to edge line segment
                    // so it's not relevant if it's some in some point in the edge
                    EdgePoint = edgePoints.First();
                }
            }
            else if (edgeMiddlePointsIndex <= Index && Index < edgeMiddlePointsIndex + edgeMiddlePoints.Length)
            {
                EdgeMiddlePoint = edgeMiddlePoints[Index - edgeMiddlePointsIndex];
            }
            else if (facesIndex <= Index && Index < facesIndex + faces.Length)
            {
                Face = faces[Index - facesIndex].Item1;
                FacePoint = faces[Index - facesIndex].Item2;
            }
            else if (facePointsIndex <= Index && Index < facePointsIndex + facePoints.Length)
            {
                FacePoint = facePoints[Index - facePointsIndex];
            }
            else if (Count < 2 && edgePointsIndex <= Index && Index < edgePointsIndex + edgePoints.Length)
            {
                // Using it only if no identified edge found
                EdgePoint = edgePoints[Index - edgePointsIndex];
            }
            else if (Count < 2 && mousePointsIndex <= Index && Index < mousePointsIndex + mousePoints.Length)
            {
                // Using it only if no identified edge, face nor corner found
                MousePoint = mousePoints[Index - mousePointsIndex];
            }
        }

        /// <summary>
        /// Finds the parameter t = dot(p - start, end - start) / length², clamps it to [0, 1] and
        /// returns start + (end - start) * t. Example: start (0,0,0), end (10,0,0) and p (12,3,0)
        /// give t = 120/100 = 1.2, which is clamped to 1 and returns (10,0,0).
        /// </summary>
        private static Vector3 ProjectPointOnLineSegment(Vector3 point, Segment3 lineSegment)
        {
            var lineSegmentStart = lineSegment.NegativeEnd;
            var lineSegmentEnd = lineSegment.PositiveEnd;
            var position = point;

            var lineSegmentDirection = lineSegmentEnd - lineSegmentStart;
            double lineSegmentLength = lineSegmentDirection.Length;

            double positionParam = (position - lineSegmentStart).Dot(lineSegmentEnd - lineSegmentStart) / (lineSegmentLength * lineSegmentLength);
            if (positionParam < 0)
            {
                positionParam = 0;
            }

            if (positionParam > 1)
            {
                positionParam = 1;
            }

            return lineSegmentStart + (lineSegmentEnd - lineSegmentStart) * positionParam;
        }
    }
}
