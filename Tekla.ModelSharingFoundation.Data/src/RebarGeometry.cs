/*
 * Holds a rebar's reference object, diameter and wire path, and derives an axis-aligned bounding
 * box from the wire's edges.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Topology;

namespace Tekla.ModelSharingFoundation.Data
{
    public class RebarGeometry
    {
        public RebarGeometry(ReferenceObject referenceObject, double diameter, Wire3 rebarWire)
        {
            ReferenceObject = referenceObject;
            Diameter = diameter;
            RebarWire = rebarWire;
        }

        public ReferenceObject ReferenceObject { get; private set; }
        public double Diameter { get; private set; }
        public Wire3 RebarWire { get; private set; }
        /// <summary>
        /// Recomputed on every read: it starts from the first edge's box and merges in each further
        /// edge's box. A wire with three edges costs three box computations and two merges, and a
        /// wire with no edges throws InvalidOperationException.
        /// </summary>
        public AxisAlignedBox3 BoudingBox
        {
            get
            {
                var rebarEdge = RebarWire.Edges.GetEnumerator();
                if (rebarEdge.MoveNext())
                {
                    var bbox = rebarEdge.Current.ComputeAxisAlignedBoundingBox();
                    while (rebarEdge.MoveNext())
                    {
                        bbox = bbox.CreateMergedWith(rebarEdge.Current.ComputeAxisAlignedBoundingBox());
                    }
                    return bbox;
                }
                throw new InvalidOperationException("RebarGeometry has no geometry");
            }
        }
    }
}
