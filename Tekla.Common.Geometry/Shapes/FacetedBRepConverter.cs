using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry.Topology;

namespace Tekla.Common.Geometry.Shapes.Tools
{
    public static class FacetedBRepConverter
    {
        /// <summary>
        /// Facets the swept disk as a tube: a ring of points around each point of the wire (arcs split into steps of at
        /// most maxAngleStep), quads between rings and flat caps on an open wire. Wire points closer than the tolerance
        /// are merged. Returns null when there is nothing to facet.
        /// </summary>
        public static FacetedBRep ConvertToFacetedBRep(this SweptDiskSolid solid, Angle maxAngleStep, double tolerance)
        {
            if (solid.Directrix == null || !(solid.Radius > 0) || !(maxAngleStep.Radians > 0))
            {
                return null;
            }

            var path = new List<Vector3>();
            foreach (var edge in solid.Directrix.Edges)
            {
                var arc = edge as EdgeArc3;
                var steps = arc != null ? Math.Max(1, (int)Math.Ceiling(Math.Abs(arc.Arc.DeltaAngle.Radians) / maxAngleStep.Radians)) : 1;
                for (var i = 0; i <= steps; i++)
                {
                    var point = arc != null ? arc.Arc.PointAt((double)i / steps) : i == 0 ? edge.StartPoint : edge.EndPoint;
                    if (path.Count == 0 || (point - path[path.Count - 1]).Length > tolerance)
                    {
                        path.Add(point);
                    }
                }
            }

            var closed = solid.Directrix.Closed && path.Count > 2;
            if (closed && (path[path.Count - 1] - path[0]).Length <= tolerance)
            {
                path.RemoveAt(path.Count - 1);
            }

            if (path.Count < 2)
            {
                return null;
            }

            var sides = Math.Max(3, (int)Math.Ceiling(2 * Math.PI / maxAngleStep.Radians));
            var vertices = new List<Vector3>(path.Count * sides);
            var side = default(UnitVector3);
            for (var i = 0; i < path.Count; i++)
            {
                var tangent = Tangent(path, i, closed);

                // Each ring turns as little as possible from the previous one.
                if (!(side - (tangent * tangent.Dot(side))).TryGetNormalized(out side))
                {
                    side = tangent.Cross(Math.Abs(tangent.X) < 0.9 ? Vector3.UnitX : Vector3.UnitY).GetNormalized();
                }

                var other = tangent.UnitCross(side);
                for (var j = 0; j < sides; j++)
                {
                    var angle = 2 * Math.PI * j / sides;
                    vertices.Add(path[i] + (solid.Radius * ((Math.Cos(angle) * side) + (Math.Sin(angle) * other))));
                }
            }

            var faces = new List<IList<int>>();
            for (var i = 0; i < (closed ? path.Count : path.Count - 1); i++)
            {
                int ring = i * sides, next = ((i + 1) % path.Count) * sides;
                for (var j = 0; j < sides; j++)
                {
                    var k = (j + 1) % sides;
                    faces.Add(new[] { ring + j, ring + k, next + k, next + j });
                }
            }

            if (!closed)
            {
                faces.Add(Enumerable.Range(0, sides).Reverse().ToArray());
                faces.Add(Enumerable.Range((path.Count - 1) * sides, sides).ToArray());
            }

            return new FacetedBRep(vertices, faces);
        }

        private static UnitVector3 Tangent(IList<Vector3> path, int i, bool closed)
        {
            // The mean of the incoming and outgoing directions; an end of an open wire has only one of them.
            var last = path.Count - 1;
            var incoming = i > 0 || closed ? (path[i] - path[i > 0 ? i - 1 : last]).GetNormalized() : default(UnitVector3);
            var outgoing = i < last || closed ? (path[i < last ? i + 1 : 0] - path[i]).GetNormalized() : default(UnitVector3);
            UnitVector3 tangent;
            return ((Vector3)incoming + outgoing).TryGetNormalized(out tangent) ? tangent : outgoing;
        }
    }
}
