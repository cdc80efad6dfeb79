using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Tekla.Common.Geometry.Topology
{
    /// <summary>An edge of a wire running from StartPoint to EndPoint.</summary>
    public interface IEdge3
    {
        Vector3 StartPoint { get; }

        Vector3 EndPoint { get; }

        AxisAlignedBox3 ComputeAxisAlignedBoundingBox();
    }

    /// <summary>A chain of edges, each starting where the previous one ends; a closed wire ends where it starts.</summary>
    public class Wire3
    {
        public Wire3(IEnumerable<IEdge3> edges, bool closed)
        {
            Edges = new ReadOnlyCollection<IEdge3>(edges.ToList());
            Closed = closed;
        }

        public IEnumerable<IEdge3> Edges { get; private set; }

        public bool Closed { get; private set; }
    }

    public class EdgeLineSegment3 : IEdge3
    {
        public EdgeLineSegment3(Vector3 startPoint, Vector3 endPoint)
        {
            Segment = new Segment3(startPoint, endPoint);
        }

        public Segment3 Segment { get; private set; }

        public Vector3 StartPoint
        {
            get { return Segment.NegativeEnd; }
        }

        public Vector3 EndPoint
        {
            get { return Segment.PositiveEnd; }
        }

        public AxisAlignedBox3 ComputeAxisAlignedBoundingBox()
        {
            return new AxisAlignedBox3(Vector3.Min(StartPoint, EndPoint), Vector3.Max(StartPoint, EndPoint));
        }
    }

    public class EdgeArc3 : IEdge3
    {
        public EdgeArc3(Arc3 arc)
        {
            Arc = arc;
        }

        public Arc3 Arc { get; private set; }

        public Vector3 StartPoint
        {
            get { return Arc.StartPoint; }
        }

        public Vector3 EndPoint
        {
            get { return Arc.EndPoint; }
        }

        /// <summary>The exact box: the end points and every point where a coordinate of the circle peaks within the arc.</summary>
        public AxisAlignedBox3 ComputeAxisAlignedBoundingBox()
        {
            var circle = Arc.Circle;
            var box = new AxisAlignedBox3(Vector3.Min(StartPoint, EndPoint), Vector3.Max(StartPoint, EndPoint));
            double start = Arc.StartAngle.Radians, delta = Arc.DeltaAngle.Radians;
            for (var axis = 0; axis < 3; axis++)
            {
                // Coordinate k is c + r (cos a * u + sin a * v), which peaks at a = atan2(v, u) and half a turn later.
                var peak = Math.Atan2(((Vector3)circle.Axis1)[axis], ((Vector3)circle.Axis0)[axis]);
                for (var half = 0; half < 2; half++)
                {
                    var angle = peak + (half * Math.PI);
                    var offset = delta >= 0 ? angle - start : start - angle;
                    offset -= 2 * Math.PI * Math.Floor(offset / (2 * Math.PI));
                    if (offset <= Math.Abs(delta))
                    {
                        box = box.CreateMergedWith(new AxisAlignedBox3(circle.GetEdgePoint(Angle.FromRadians(angle)), circle.GetEdgePoint(Angle.FromRadians(angle))));
                    }
                }
            }

            return box;
        }
    }

    /// <summary>A closed outline in a plane, given by its corner points in order.</summary>
    public class Contour2
    {
        public Contour2(IEnumerable<Vector2> vertices)
        {
            Vertices = new ReadOnlyCollection<Vector2>(vertices.ToList());
        }

        public IList<Vector2> Vertices { get; private set; }
    }
}
