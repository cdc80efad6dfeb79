/*
 * Describes what a pick in a 3D view hit: a result kind, optional point, line, arc, segment and
 * plane geometry with their subtypes, and a reference object. Two results compare equal only when
 * every one of these values matches.
 */
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public class PickResult : System.IEquatable<PickResult>
    {
        public PickResultTypes Type { get; set; }
        public Vector3? Point { get; set; }
        public PickResultPointType PointType { get; set; }
        
        public Line3? Line { get; set; }
        public PickResultLineType LineType { get; set; }

        public Arc3? Arc { get; set; }

        public Segment3? LineSegment { get; set; }
        public PickResultLineSegmentType LineSegmentType { get; set; }
        
        public Plane3? Plane { get; set; }
        public PickResultPlaneType PlaneType { get; set; }

        public ReferenceObject ReferenceObject { get; set; }

        public bool Equals(PickResult other)
        {
            // A nullable geometry value matches when both sides are empty or both hold equal
            // values. The reference object goes through the static Equals, so a null on either
            // side does not throw.
            return other != null && Line.Equals(other.Line) && Arc.Equals(other.Arc) &&
                   LineSegment.Equals(other.LineSegment) && LineSegmentType.Equals(other.LineSegmentType) &&
                   LineType.Equals(other.LineType) && Plane.Equals(other.Plane) && PlaneType.Equals(other.PlaneType) &&
                   Point.Equals(other.Point) && PointType.Equals(other.PointType) &&
                   Equals(ReferenceObject, other.ReferenceObject) && Type.Equals(other.Type);
        }
    }
}
