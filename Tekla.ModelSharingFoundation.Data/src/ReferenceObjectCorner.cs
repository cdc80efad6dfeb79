using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// A corner of reference objects, specified as a point in 3D, and a set of edges going from that 3D point.
    /// 
    /// The edges are represented as segments with one endpoint being the <see cref="ReferenceObjectCorner.Position"/>, and a single other Point representing the other
    /// endpoint.
    /// 
    /// Example: A wall with the position representing one of the corners of the wall, with two edges going from that corner to different directions. The points of the Segment3's represents the vertices of the corner, together with the
    /// wall, that may be used to highlight the corner e.g when highlighting for a clash.
    /// 
    /// Debug drawing the position and the two segments is a way of visualizing the corner.
    ///
    /// It is a circular dependency, so the position should be equal to one of the segments start or end position
    /// </summary>
    public class ReferenceObjectCorner
    {
        /// <summary>
        /// Neither argument is checked. Nothing enforces that Position is an endpoint of the edges,
        /// and the sequence is kept as passed, so later changes to it show through.
        /// </summary>
        public ReferenceObjectCorner(Vector3 position, IEnumerable<Segment3> edges)
        {
            Position = position;
            Edges = edges;
        }

        public Vector3 Position { get; private set; }

        public IEnumerable<Segment3> Edges { get; private set; }
    }
}
