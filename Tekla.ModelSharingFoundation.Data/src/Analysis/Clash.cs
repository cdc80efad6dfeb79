using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Analysis
{
    /// <summary>
    /// Represents a clash between two objects.
    ///  
    /// First and second entity might be null - in any case, both point and surface of contact are reported in order to locate the clash.
    /// </summary>
    public class Clash
    {
        /// <summary>
        /// Entities may be null. There is no check on the sign or range of the penetration depth.
        /// </summary>
        public Clash(object firstEntity, object secondEntity, double penetrationDepth, PositionVector firstPoint, PositionVector secondPoint, IEnumerable<Segment3> segments)
        {
            FirstEntity = firstEntity;
            SecondEntity = secondEntity;
            PenetrationDepth = penetrationDepth;
            FirstPoint = firstPoint;
            SecondPoint = secondPoint;
            // Segments are copied into a fresh list. A null sequence gives an empty list, and
            // later changes to the caller's sequence do not show here.
            Segments = new List<Segment3>();
            if (segments != null)
            {
                foreach (var segment in segments)
                {
                    Segments.Add(segment);
                }
            }
        }

        public object FirstEntity { get; private set; }
        public object SecondEntity { get; private set; }
        /// <summary>
        /// The penetration depth in length of the clash - across all segments
        /// </summary>
        public double PenetrationDepth { get; private set; }
        public PositionVector FirstPoint { get; private set; }
        public PositionVector SecondPoint { get; private set; }

        /// <summary>
        /// The setter is private, but the list itself can still be changed by holders of this
        /// object.
        /// </summary>
        public List<Segment3> Segments { get; private set; }

        public override string ToString()
        {
            // PenetrationDepth is wrapped in LengthMeasure only to format the message.
            return string.Format("Clash between {0} and {1} with penetration depth {2}", FirstEntity, SecondEntity, new LengthMeasure(PenetrationDepth));
        }
    }
}
