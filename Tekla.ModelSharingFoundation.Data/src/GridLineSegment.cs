/*
 * Grid line given by a 3D segment with a mark at each end; it is the only GridLine kind that
 * GridPlane hit testing measures.
 */
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    public class GridLineSegment : GridLine
    {
        public GridLineSegment(Segment3 segment, GridLineMark startMark, GridLineMark endMark)
        {
            this.Segment = segment;
            this.StartMark = startMark;
            this.EndMark = endMark;
        }

        public Segment3 Segment { get; private set; }
        public GridLineMark StartMark { get; private set; }
        public GridLineMark EndMark { get; private set; }
    }
}
