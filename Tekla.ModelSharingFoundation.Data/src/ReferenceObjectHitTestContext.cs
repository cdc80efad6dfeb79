using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    public class ReferenceObjectHitTestContext
    {
        /// <summary>
        /// The corner and edge sequences are kept as passed, not copied.
        /// </summary>
        public ReferenceObjectHitTestContext(ReferenceObject referenceObject, PositionVector position, IEnumerable<ReferenceObjectCorner> referenceObjectCorners,
                                             IEnumerable<Segment3> referenceObjectEdges)
        {
            ReferenceObject = referenceObject;
            // Position is a non-nullable struct, so it cannot be null even when no position is
            // known. Callers must still pass some value.
            Position = position;
            ReferenceObjectCorners = referenceObjectCorners;
            ReferenceObjectEdges = referenceObjectEdges;
        }

        /// <summary>
        /// An object to use for identification purposes when resolving a 3D hit test context to a 2D hit test context.
        /// 
        /// This is real identification, like the id of an object. It may be useful to resolve the ReferenceObject to a <code>MarkupEntity</code> to
        /// add a mapping as well, when using a <code>WebViewer</code> visualization.
        /// </summary>
        public ReferenceObject ReferenceObject { get; private set; }

        /// <summary>
        /// Position of the hit, if possible. (An example of it being impossible is during detection of moving cursors that have passed and hence can not provide
        /// a current position)
        /// 
        /// i.e. something around where the highlight appeared, where the cursor currently is - internal reference when converting to 2D. Not used for idenfitication.
        /// </summary>
        public PositionVector Position { get; private set; }

        /// <summary>
        /// Corners found near the hit, each with its own edges.
        /// </summary>
        public IEnumerable<ReferenceObjectCorner> ReferenceObjectCorners { get; private set; }

        /// <summary>
        /// Edges of the object near the hit, apart from those listed per corner.
        /// </summary>
        public IEnumerable<Segment3> ReferenceObjectEdges { get; private set; }
    }
}
