/*
 * Checks matrix products, transposes and placements, box merging and half-size extents, the
 * bounding box of an arc, and the faceting of a swept disk into a tube, using small hand-worked
 * numbers.
 */
using System;
using System.Linq;
using Tekla.Common.Geometry.Shapes;
using Tekla.Common.Geometry.Shapes.Tools;
using Tekla.Common.Geometry.Topology;
using Xunit;
using static Tekla.Common.Geometry.Tests.VectorTests;

namespace Tekla.Common.Geometry.Tests
{
    public class TransformTests
    {
        [Fact]
        public void MatrixColumnsAreTheImagesOfTheAxesAndTheTransposeUndoesARotation()
        {
            // The columns are the images of X, Y and Z, which makes a quarter turn about Z. (1, 2,
            // 3) goes to 1·Y + 2·(−X) + 3·Z = (−2, 1, 3).
            var rotation = new Matrix3(Vector3.UnitY, -Vector3.UnitX, Vector3.UnitZ);
            var turned = rotation * new Vector3(1, 2, 3);
            Near(new Vector3(-2, 1, 3), turned);
            // Built with the rows of rotation as its columns, which is its transpose and, for a
            // rotation, its inverse.
            var back = new Matrix3(
                new Vector3(rotation[0, 0], rotation[0, 1], rotation[0, 2]),
                new Vector3(rotation[1, 0], rotation[1, 1], rotation[1, 2]),
                new Vector3(rotation[2, 0], rotation[2, 1], rotation[2, 2]));
            Near(new Vector3(1, 2, 3), back * turned);

            // Multiplying by 2 doubles every diagonal entry including [3, 3], so that entry is
            // reset to 1. Setting [0, 3] adds a move of 10 along X, so (1, 2, 3, 1) goes to (12,
            // 4, 6, 1).
            var placement = Matrix4.Identity * 2.0;
            placement[0, 3] = 10;
            placement[3, 3] = 1;
            var moved = placement * new Vector4(1, 2, 3, 1);
            Assert.Equal(new Vector4(12, 4, 6, 1), moved);
            Assert.Equal(new Vector4(10, 0, 0, 1), placement.Column3);

            // A Transform3 can be held as an AffineTransform3 and keeps its scale of 3.
            AffineTransform3 affine = new Transform3(UnitVector3.UnitX, UnitVector3.UnitY, UnitVector3.UnitZ, Vector3.UnitZ, 3);
            Assert.Equal(3, affine.Scale);
        }

        [Fact]
        public void BoxesMergeAndHoldHalfSizeExtents()
        {
            // The arguments give min and then max for X, Y and Z. The extents are half sizes (1,
            // 2, 3), and here the centre happens to have the same value.
            var box = new AxisAlignedBox3(0, 2, 0, 4, 0, 6);
            Assert.Equal(new Vector3(1, 2, 3), box.Extents);
            Assert.Equal(new Vector3(1, 2, 3), box.Center);

            var merged = box.CreateMergedWith(new AxisAlignedBox3(new Vector3(-1, 1, 1), new Vector3(1, 5, 2)));
            // Only the X minimum (−1) and the Y maximum (5) come from the second box.
            Assert.Equal(new AxisAlignedBox3(-1, 2, 0, 5, 0, 6), merged);

            // A half circle box reaches the top of the circle, not only its end points.
            var half = new EdgeArc3(new Arc3(new Circle3(Vector3.Zero, UnitVector3.UnitX, UnitVector3.UnitY, 2), Angle.FromDegrees(0), Angle.FromDegrees(180)));
            var arcBox = half.ComputeAxisAlignedBoundingBox();
            // The arc's ends are (2, 0) and (−2, 0), yet the box reaches y = 2 at the arc's top.
            Assert.Equal(2, arcBox.MaxY, 9);
            Assert.Equal(-2, arcBox.MinX, 9);
            Assert.Equal(0, arcBox.MinY, 9);
        }

        [Fact]
        public void SweptDiskBecomesATubeAroundItsWire()
        {
            var wire = new Wire3(new IEdge3[] { new EdgeLineSegment3(Vector3.Zero, new Vector3(10, 0, 0)) }, false);
            var brep = new SweptDiskSolid(wire, 0.5).ConvertToFacetedBRep(Angle.FromDegrees(60), 0.01);

            // The numbers fit six vertices around each end, one for every 60 degrees.
            Assert.Equal(12, brep.Vertices.Count);
            // Every vertex lies 0.5 from the X axis, the line of the wire.
            Assert.All(brep.Vertices, v => Assert.Equal(0.5, new Vector3(0, v.Y, v.Z).Length, 9));
            // Six side faces plus two end caps.
            Assert.Equal(6 + 2, brep.Faces.Count());
            // A zero radius gives no solid.
            Assert.Null(new SweptDiskSolid(wire, 0).ConvertToFacetedBRep(Angle.FromDegrees(60), 0.01));
        }
    }
}
