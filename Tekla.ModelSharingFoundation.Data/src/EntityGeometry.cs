/*
 * Immutable holder for an entity's Lines, FullLines and Triangles; the constructor keeps the
 * sequence references it is given as they are, with no copy and no null check.
 */
using System.Collections.Generic;

using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    public class EntityGeometry
    {
        public EntityGeometry(IEnumerable<Segment3> lines, IEnumerable<Segment3> fullLines, IEnumerable<Triangle3> triangles)
        {
            this.Lines = lines;
            this.FullLines = fullLines;
            this.Triangles = triangles;
        }

        public IEnumerable<Segment3> Lines { get; private set; }

        public IEnumerable<Segment3> FullLines { get; private set; }

        public IEnumerable<Triangle3> Triangles { get; private set; }
    }
}
