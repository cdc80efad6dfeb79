/*
 * Records what one end of a measurement was attached to. It holds a set of pick-type flags,
 * optional point, line, segment and plane geometry each paired with a subtype enum, and a
 * reference-object string. The geometry is stored as nullable values and serialized through
 * formatter element types. Clone copies every member, and Equals and GetHashCode cover all ten
 * members, so two picks are equal only when everything matches.
 */
using System;
using System.Xml.Serialization;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives.XmlFomatters;
using Vector3XmlFormatter = Tekla.Reviewer.Primitives.XmlFomatters.Vector3XmlFormatter;

namespace Tekla.Reviewer.Primitives
{
    public class MeasurementPick: IEquatable<MeasurementPick>, ICloneable
    {
        /// <summary>
        /// Each member is a separate bit so kinds can be combined, e.g. Point | LineSegment = 1 | 4
        /// = 5; None (0) means no kind is set.
        /// </summary>
        [Flags]
        public enum PickTypes
        {
            None = 0,
            Point = 1,
            Line = 1 << 1,
            LineSegment = 1 << 2,
            Plane = 1 << 3,
            ReferenceObject = 1 << 4
        }

        public enum PickPointType
        {
            None,
            CornerPoint,
            EdgePoint,
            EdgeMiddlePoint,
            FacePoint,
            MousePoint
        }

        public enum PickLineType
        {
            None
        }

        public enum PickLineSegmentType
        {
            None,
            Edge
        }

        public enum PickPlaneType
        {
            None,
            Face
        }

        public MeasurementPick()
        {
            // Starts empty rather than null because Equals and GetHashCode call methods on
            // ReferenceObject.
            ReferenceObject = String.Empty;
        }

        public PickTypes Type { get; set; }

        /// <summary>
        /// Tells XmlSerializer to read and write this element as the formatter type rather than as
        /// the nullable geometry value itself; the same pattern is used for Line, LineSegment and
        /// Plane.
        /// </summary>
        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3? Point { get; set; }

        public PickPointType PointType { get; set; }

        [XmlElement(Type = typeof(Line3XmlFormatter))]
        public Line3? Line { get; set; }

        public PickLineType LineType { get; set; }

        [XmlElement(Type = typeof(Segment3XmlFormatter))]
        public Segment3? LineSegment { get; set; }

        public PickLineSegmentType LineSegmentType { get; set; }

        [XmlElement(Type = typeof(Plane3XmlFormatter))]
        public Plane3? Plane { get; set; }

        public PickPlaneType PlaneType { get; set; }

        public string ReferenceObject { get; set; }

        public MeasurementPick Clone()
        {
            // Geometry members are nullable value types and are copied by value; the string is
            // shared, which is harmless because strings are immutable.
            return new MeasurementPick
                   {
                       Type = Type,
                       Point = Point,
                       PointType = PointType,
                       Line = Line,
                       LineType = LineType,
                       LineSegment = LineSegment,
                       LineSegmentType = LineSegmentType,
                       Plane = Plane,
                       PlaneType = PlaneType,
                       ReferenceObject = ReferenceObject
                   };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(MeasurementPick other)
        {
            // Any mismatch at any level falls through to the final false. Nullable Equals treats
            // two unset values as equal and an unset value against a set one as unequal.
            if (Type.Equals(other.Type))
            {
                if (Point.Equals(other.Point) && PointType.Equals(other.PointType))
                {
                    if (Line.Equals(other.Line) && LineType.Equals(other.LineType))
                    {
                        if (LineSegment.Equals(other.LineSegment) && LineSegmentType.Equals(other.LineSegmentType))
                        {
                            if (Plane.Equals(other.Plane) && PlaneType.Equals(other.PlaneType))
                            {
                                return ReferenceObject.Equals(other.ReferenceObject);
                            }
                        }
                    }
                }
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return obj is MeasurementPick && Equals(obj as MeasurementPick);
        }

        public override int GetHashCode()
        {
            // Unset nullable geometry hashes to 0, so equal picks always give equal sums.
            return Type.GetHashCode() + Point.GetHashCode() + PointType.GetHashCode() + Line.GetHashCode() +
                   LineType.GetHashCode() + LineSegment.GetHashCode() + LineSegmentType.GetHashCode() + Plane.GetHashCode() +
                   PlaneType.GetHashCode() + ReferenceObject.GetHashCode();
        }
    }
}
