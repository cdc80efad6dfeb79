using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tekla.Common.Geometry.Topology;

namespace Tekla.Common.Geometry.Shapes
{
    /// <summary>The solid swept by a disk of the given radius along a wire, such as a reinforcing bar.</summary>
    public class SweptDiskSolid
    {
        public SweptDiskSolid(Wire3 directrix, double radius)
        {
            Directrix = directrix;
            Radius = radius;
        }

        public Wire3 Directrix { get; private set; }

        public double Radius { get; private set; }
    }

    /// <summary>A solid bounded by flat faces that index a shared vertex list.</summary>
    public class FacetedBRep
    {
        public FacetedBRep(IList<Vector3> vertices, IEnumerable<IList<int>> faces)
        {
            Vertices = new ReadOnlyCollection<Vector3>(vertices);
            Faces = faces.Select(face => new FacetedBRepFace(face, Vertices)).ToList();
        }

        public IList<Vector3> Vertices { get; private set; }

        public IEnumerable<FacetedBRepFace> Faces { get; private set; }
    }

    /// <summary>A flat face: its corners in order, as indexes into the solid's vertices and as points.</summary>
    public class FacetedBRepFace
    {
        public FacetedBRepFace(IList<int> verticeIndexes, IList<Vector3> solidVertices)
        {
            VerticeIndexes = new ReadOnlyCollection<int>(verticeIndexes);
            Vertices = verticeIndexes.Select(i => solidVertices[i]).ToList();
        }

        public IList<int> VerticeIndexes { get; private set; }

        public ICollection<Vector3> Vertices { get; private set; }
    }
}
