/*
 * Holds picked segments and triangles for read-only access. The sequences are stored exactly as
 * passed, not copied or enumerated.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public class GeometryPickContainer
  {
    internal GeometryPickContainer(IEnumerable<Segment3> segments, IEnumerable<Triangle3> triangles)
    {
      Segments = segments;
      Triangles = triangles;
    }

    public IEnumerable<Segment3> Segments { get; private set; }

    public IEnumerable<Triangle3> Triangles { get; private set; }
  }
}
