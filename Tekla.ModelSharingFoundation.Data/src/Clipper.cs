using System.Collections.Generic;

using Tekla.Common.Geometry;

using ContractVerification = System.Diagnostics.Contracts.Contract;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Clipper class responsible for clipping lines based on clipping planes.
    /// </summary>
    public class Clipper
    {
        /// <summary>
        /// These are Plane3 values built once in the constructor. Later moves of a
        /// DynamicClippingPlane do not reach this list, so a new Clipper is needed to pick them up.
        /// </summary>
        private readonly List<Plane3> planes;

        /// <summary>
        /// Initializes a new instance of the <see cref="Clipper"/> class.
        /// </summary>
        /// <param name="planes">The planes.</param>
        public Clipper(ICollection<DynamicClippingPlane> planes)
        {
            // The source collection is enumerated once, and its Count sets the capacity.
            this.planes = new List<Plane3>(planes.Count);
            foreach (var plane in planes)
            {
                this.planes.Add(plane.Plane);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Clipper"/> class.
        /// Uses planes explicitly without conversion.
        /// </summary>
        /// <param name="planes">The planes.</param>
        public Clipper(IEnumerable<Plane3> planes)
        {
            // The sequence is copied, so later changes to the caller's collection are not seen.
            this.planes = new List<Plane3>(planes);
        }

        /// <summary>
        /// Clips the specified segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        public Segment3? Clip(Segment3 segment)
        {
            // The ends are copied into locals because ClipSegment moves them through ref.
            var startVertex = segment.NegativeEnd;
            var endVertex = segment.PositiveEnd;
            if (!this.ClipSegment(ref startVertex, ref endVertex))
            {
                // Null means the whole segment lies outside at least one plane.
                return null;
            }

            return new Segment3(startVertex, endVertex);
        }

        /// <summary>
        /// Determines whether is culled the specified point.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <returns>
        /// Returns a value indicating if the point is to be culled.
        /// </returns>
        public bool IsCulled(Vector3 point)
        {
            foreach (var plane in this.planes)
            {
                // A positive signed distance (normal·p − constant) means outside. Points exactly
                // on a plane are kept. Example: normal (0,0,1), constant 5, z = 6 gives 1, so the
                // point is culled.
                if (plane.Normal.Dot(point) - plane.Constant > 0.0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is culled] [the specified bounding sphere].
        /// </summary>
        /// <param name="boundingSphere">The bounding sphere.</param>
        /// <returns>
        ///   <c>true</c> if [is culled] [the specified bounding sphere]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCulled(Sphere3 boundingSphere)
        {
            foreach (var plane in this.planes)
            {
                // A sphere is culled only when its center lies more than one radius outside a
                // plane. Spheres that touch or cross a plane are kept.
                if (plane.Normal.Dot(boundingSphere.Center) - plane.Constant > boundingSphere.Radius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clips the segment. Modifies the vertex values.
        /// </summary>
        /// <param name="startVertex">The start vertex.</param>
        /// <param name="endVertex">The end vertex.</param>
        /// <returns>Boolean flag indicating whether this segment may be drawn or not.</returns>
        public bool ClipSegment(ref Vector3 startVertex, ref Vector3 endVertex)
        {
            foreach (var plane in this.planes)
            {
                // Each plane works on the ends as already shortened by the planes before it.
                double distanceFirst = plane.Normal.Dot(startVertex) - plane.Constant;
                double distanceSecond = plane.Normal.Dot(endVertex) - plane.Constant;
                bool firstRemoved = distanceFirst > 0.0;
                bool secondRemoved = distanceSecond > 0.0;
                if (firstRemoved || secondRemoved)
                {
                    // At least part is to be clipped.
                    if (firstRemoved && secondRemoved)
                    {
                        // Both are to be clipped.
                        return false;
                    }
                    else
                    {
                        // Clip a segment to the plane and cut the outside one.
                        double t = distanceSecond - distanceFirst;
                        // When both distances are within 1e-05 of each other, the crossing point
                        // is ill-defined, so the ends are left unmoved and the segment is kept.
                        if (System.Math.Abs(t) > 1e-05)
                        {
                            // This gives the plane crossing. Example: d1 = 2 and d2 = -2 give t =
                            // -4, so the new vertex is the midpoint.
                            var newVertex = startVertex + (distanceFirst / t) * (startVertex - endVertex);

                            // Slide the first vertex to cut if necessary.
                            if (firstRemoved)
                            {
                                startVertex = newVertex;
                            }

                            // Slide the second vertex to cut.
                            if (secondRemoved)
                            {
                                endVertex = newVertex;
                            }
                        }
                    }
                }
            }

            // With no planes, this returns true and leaves both vertices unchanged.
            return true;
        }
    }
}
