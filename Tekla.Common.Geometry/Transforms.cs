/*
 * Stores matrices as columns and forms products as sums of columns weighted by a vector's
 * components. A placement is kept as axes, origin and scale. Matrix4 can be edited one entry at a
 * time through its indexer, while the other types are read-only. Transform3 only wraps an
 * AffineTransform3 and hands it over through an implicit conversion.
 */
using System;

namespace Tekla.Common.Geometry
{
    /// <summary>A 3x3 matrix built from three columns.</summary>
    [Serializable]
    public struct Matrix3
    {
        private readonly Vector3 column0;
        private readonly Vector3 column1;
        private readonly Vector3 column2;

        public Matrix3(Vector3 column0, Vector3 column1, Vector3 column2)
        {
            this.column0 = column0;
            this.column1 = column1;
            this.column2 = column2;
        }

        public double this[int row, int column]
        {
            // The column is picked first, so an out-of-range column throws
            // ArgumentOutOfRangeException from Column. The row goes to Vector3's indexer.
            get { return Column(column)[row]; }
        }

        /// <summary>Multiplies the column vector: the result is the columns weighted by the components of v.</summary>
        public static Vector3 operator *(Matrix3 m, Vector3 v)
        {
            // Columns X, Y and Z leave v unchanged. Columns (0, 1, 0), (-1, 0, 0) and Z map (1, 0,
            // 0) to (0, 1, 0), a quarter turn about Z.
            return (m.column0 * v.X) + (m.column1 * v.Y) + (m.column2 * v.Z);
        }

        private Vector3 Column(int index)
        {
            switch (index)
            {
                case 0: return column0;
                case 1: return column1;
                case 2: return column2;
                default: throw new ArgumentOutOfRangeException("index");
            }
        }
    }

    /// <summary>A 4x4 matrix held as four columns; affine transforms keep the translation in column 3.</summary>
    [Serializable]
    public struct Matrix4
    {
        /// <summary>
        /// Ones on the diagonal and zeros everywhere else.
        /// </summary>
        public static readonly Matrix4 Identity = new Matrix4(
            new Vector4(1, 0, 0, 0), new Vector4(0, 1, 0, 0), new Vector4(0, 0, 1, 0), new Vector4(0, 0, 0, 1));

        /// <summary>
        /// These fields cannot be readonly, because the indexer setter replaces a whole column.
        /// </summary>
        private Vector4 column0;
        private Vector4 column1;
        private Vector4 column2;
        private Vector4 column3;

        public Matrix4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            this.column0 = column0;
            this.column1 = column1;
            this.column2 = column2;
            this.column3 = column3;
        }

        public Vector4 Column0
        {
            get { return column0; }
        }

        public Vector4 Column1
        {
            get { return column1; }
        }

        public Vector4 Column2
        {
            get { return column2; }
        }

        public Vector4 Column3
        {
            get { return column3; }
        }

        public double this[int row, int column]
        {
            get
            {
                switch (column)
                {
                    case 0: return column0[row];
                    case 1: return column1[row];
                    case 2: return column2[row];
                    case 3: return column3[row];
                    default: throw new ArgumentOutOfRangeException("column");
                }
            }

            set
            {
                switch (column)
                {
                    // With returns the column with one row changed, and that column is stored
                    // back. Matrix4 is a struct, so setting an entry on a copy, such as a value
                    // returned by a property, leaves the original unchanged.
                    case 0: column0 = column0.With(row, value); break;
                    case 1: column1 = column1.With(row, value); break;
                    case 2: column2 = column2.With(row, value); break;
                    case 3: column3 = column3.With(row, value); break;
                    default: throw new ArgumentOutOfRangeException("column");
                }
            }
        }

        public static Vector4 operator *(Matrix4 m, Vector4 v)
        {
            // W weights column 3, so a point with W = 1 picks up the translation, while a
            // direction with W = 0 does not.
            return m.column0.Times(v.X).Plus(m.column1.Times(v.Y)).Plus(m.column2.Times(v.Z)).Plus(m.column3.Times(v.W));
        }

        public static Matrix4 operator *(Matrix4 m, double s)
        {
            // Every entry is scaled, including the bottom row.
            return new Matrix4(m.column0.Times(s), m.column1.Times(s), m.column2.Times(s), m.column3.Times(s));
        }
    }

    /// <summary>
    /// A uniformly scaled rigid placement: a local point p maps to Origin + Scale * (p.X * AxisX + p.Y * AxisY + p.Z * AxisZ).
    /// </summary>
    [Serializable]
    public struct AffineTransform3 : IEquatable<AffineTransform3>
    {
        /// <summary>
        /// The axes are stored as given; nothing in this type checks that they are perpendicular or
        /// that the scale is positive.
        /// </summary>
        private readonly UnitVector3 axisX;
        private readonly UnitVector3 axisY;
        private readonly UnitVector3 axisZ;
        private readonly Vector3 origin;
        private readonly double scale;

        public AffineTransform3(UnitVector3 axisX, UnitVector3 axisY, UnitVector3 axisZ, Vector3 origin, double scale)
        {
            this.axisX = axisX;
            this.axisY = axisY;
            this.axisZ = axisZ;
            this.origin = origin;
            this.scale = scale;
        }

        public UnitVector3 AxisX
        {
            get { return axisX; }
        }

        public UnitVector3 AxisY
        {
            get { return axisY; }
        }

        public UnitVector3 AxisZ
        {
            get { return axisZ; }
        }

        public Vector3 Origin
        {
            get { return origin; }
        }

        public double Scale
        {
            get { return scale; }
        }

        public bool Equals(AffineTransform3 other)
        {
            // All five parts are compared exactly.
            return axisX.Equals(other.axisX) && axisY.Equals(other.axisY) && axisZ.Equals(other.axisZ) && origin.Equals(other.origin) && scale.Equals(other.scale);
        }

        public override bool Equals(object obj)
        {
            return obj is AffineTransform3 && Equals((AffineTransform3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(axisX.GetHashCode(), axisY.GetHashCode(), axisZ.GetHashCode(), origin.GetHashCode(), scale.GetHashCode());
        }
    }

    /// <summary>The placement of a model as the viewport hands it on; it converts to <see cref="AffineTransform3"/>.</summary>
    [Serializable]
    public struct Transform3
    {
        /// <summary>
        /// This is the only state, since Transform3 adds no fields of its own.
        /// </summary>
        private readonly AffineTransform3 affine;

        public Transform3(UnitVector3 axisX, UnitVector3 axisY, UnitVector3 axisZ, Vector3 origin, double scale)
        {
            affine = new AffineTransform3(axisX, axisY, axisZ, origin, scale);
        }

        public static implicit operator AffineTransform3(Transform3 transform)
        {
            // A default Transform3 converts to a default AffineTransform3.
            return transform.affine;
        }
    }
}
