using System;
using System.Collections.Generic;
using System.Drawing;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// The triangles of one drawable of a reference object. Vertices are in metres.
    /// </summary>
    public class DrawableTriMesh : IDisposable
    {
        internal DrawableTriMesh(ReferenceObject referenceObject, IList<Vector3> vertices, IList<Triangle> triangles, DrawableMaterial material)
        {
            Object = referenceObject;
            Vertices = vertices;
            Triangles = triangles;
            Material = material;
        }

        public ReferenceObject Object { get; private set; }

        public IList<Vector3> Vertices { get; private set; }

        public IList<Triangle> Triangles { get; private set; }

        public DrawableMaterial Material { get; private set; }

        /// <summary>
        /// Three indices into Vertices.
        /// </summary>
        public struct Triangle
        {
            public Triangle(int v0, int v1, int v2) : this()
            {
                V0 = v0;
                V1 = v1;
                V2 = v2;
            }

            public int V0 { get; private set; }
            public int V1 { get; private set; }
            public int V2 { get; private set; }
        }

        /// <summary>
        /// The surface of a mesh; meshes with equal materials can be drawn together.
        /// </summary>
        public struct DrawableMaterial : IEquatable<DrawableMaterial>
        {
            public DrawableMaterial(Color color) : this()
            {
                Color = color;
            }

            public Color Color { get; private set; }

            public bool Equals(DrawableMaterial other)
            {
                return Color.ToArgb() == other.Color.ToArgb();
            }

            public override bool Equals(object obj)
            {
                return obj is DrawableMaterial && Equals((DrawableMaterial)obj);
            }

            public override int GetHashCode()
            {
                return Color.ToArgb();
            }
        }

        /// <summary>
        /// The mesh holds managed copies only; Dispose drops them.
        /// </summary>
        public void Dispose()
        {
            Vertices = null;
            Triangles = null;
        }
    }
}
