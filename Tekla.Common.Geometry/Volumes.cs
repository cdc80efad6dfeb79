/*
 * Value types for 3D shapes: an axis-aligned box, an oriented box, a sphere, a triangle, a
 * rectangle, a circle and an arc, built from Vector3, UnitVector3 and Angle. AxisAlignedBox3 keeps
 * six mutable bounds and derives its corners, centre and half extents from them on each read, and
 * an extension method merges two such boxes. The other shapes only hold what their constructors
 * receive, behind private setters. Circle3 maps an angle to a point through its two axes, and Arc3
 * reuses that mapping for its start, end and intermediate points.
 */
using System;

namespace Tekla.Common.Geometry
{
    /// <summary>A box whose faces are parallel to the coordinate planes; the extents are half sizes.</summary>
    [Serializable]
    public struct AxisAlignedBox3 : IEquatable<AxisAlignedBox3>
    {
        public AxisAlignedBox3(Vector3 min, Vector3 max)
            : this(min.X, max.X, min.Y, max.Y, min.Z, max.Z)
        {
        }

        /// <summary>
        /// The arguments alternate min and max for each axis. Nothing checks that min &lt;= max; an
        /// inverted axis gives a negative extent.
        /// </summary>
        public AxisAlignedBox3(double minX, double maxX, double minY, double maxY, double minZ, double maxZ)
            : this()
        {
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
            MinZ = minZ;
            MaxZ = maxZ;
        }

        public double MinX { get; set; }

        public double MaxX { get; set; }

        public double MinY { get; set; }

        public double MaxY { get; set; }

        public double MinZ { get; set; }

        public double MaxZ { get; set; }

        public Vector3 Min
        {
            get { return new Vector3(MinX, MinY, MinZ); }
        }

        public Vector3 Max
        {
            get { return new Vector3(MaxX, MaxY, MaxZ); }
        }

        public Vector3 Center
        {
            // The midpoint of the corners: min (0, 0, 0) and max (4, 2, 6) give (2, 1, 3).
            get { return (Min + Max) / 2.0; }
        }

        public Vector3 Extents
        {
            get { return new Vector3(ExtentX, ExtentY, ExtentZ); }
        }

        /// <summary>
        /// Half the size along X, not the full width: the box above gives 2 here, and Extents gives
        /// (2, 1, 3).
        /// </summary>
        public double ExtentX
        {
            get { return (MaxX - MinX) / 2.0; }
        }

        public double ExtentY
        {
            get { return (MaxY - MinY) / 2.0; }
        }

        public double ExtentZ
        {
            get { return (MaxZ - MinZ) / 2.0; }
        }

        public bool Equals(AxisAlignedBox3 other)
        {
            // Compares through the corner vectors, so Vector3's exact, no-tolerance rules apply.
            return Min.Equals(other.Min) && Max.Equals(other.Max);
        }

        public override bool Equals(object obj)
        {
            return obj is AxisAlignedBox3 && Equals((AxisAlignedBox3)obj);
        }

        public override int GetHashCode()
        {
            return HashCodes.Combine(Min.GetHashCode(), Max.GetHashCode());
        }

        public override string ToString()
        {
            // Joins the corners' invariant-culture text, as in (0, 0, 0) - (4, 2, 6).
            return Min + " - " + Max;
        }
    }

    public static class AxisAlignedBoxExtensionMethods
    {
        /// <summary>The smallest box holding both boxes.</summary>
        public static AxisAlignedBox3 CreateMergedWith(this AxisAlignedBox3 box, AxisAlignedBox3 other)
        {
            // Takes the smaller minimum and the larger maximum on each axis, so X ranges 0..1 and
            // 2..3 merge to 0..3, covering the gap between them. Both inputs are passed by value
            // and stay unchanged.
            return new AxisAlignedBox3(Vector3.Min(box.Min, other.Min), Vector3.Max(box.Max, other.Max));
        }
    }

    /// <summary>An oriented box: Center + a * Axis0 + b * Axis1 + c * Axis2 with |a| &lt;= Extent0 and so on.</summary>
    [Serializable]
    public struct Box3
    {
        /// <summary>
        /// Axes and extents are stored as given; nothing checks that the axes are perpendicular or
        /// that the extents are non-negative.
        /// </summary>
        public Box3(Vector3 center, UnitVector3 axis0, UnitVector3 axis1, UnitVector3 axis2, double extent0, double extent1, double extent2)
            : this()
        {
            Center = center;
            Axis0 = axis0;
            Axis1 = axis1;
            Axis2 = axis2;
            Extent0 = extent0;
            Extent1 = extent1;
            Extent2 = extent2;
        }

        public Vector3 Center { get; private set; }

        public UnitVector3 Axis0 { get; private set; }

        public UnitVector3 Axis1 { get; private set; }

        public UnitVector3 Axis2 { get; private set; }

        public double Extent0 { get; private set; }

        public double Extent1 { get; private set; }

        public double Extent2 { get; private set; }
    }

    [Serializable]
    public struct Sphere3
    {
        public Sphere3(Vector3 center, double radius)
            : this()
        {
            Center = center;
            Radius = radius;
        }

        public Vector3 Center { get; private set; }

        public double Radius { get; private set; }
    }

    [Serializable]
    public struct Triangle3
    {
        public Triangle3(Vector3 v0, Vector3 v1, Vector3 v2)
            : this()
        {
            V0 = v0;
            V1 = v1;
            V2 = v2;
        }

        public Vector3 V0 { get; private set; }

        public Vector3 V1 { get; private set; }

        public Vector3 V2 { get; private set; }
    }

    /// <summary>A rectangle: Center + s * Axis0 + t * Axis1 with |s| &lt;= Extent0, |t| &lt;= Extent1 (half sizes).</summary>
    [Serializable]
    public struct Rectangle3
    {
        public Rectangle3(Vector3 center, UnitVector3 axis0, UnitVector3 axis1, double extent0, double extent1)
            : this()
        {
            Center = center;
            Axis0 = axis0;
            Axis1 = axis1;
            Extent0 = extent0;
            Extent1 = extent1;
        }

        public Vector3 Center { get; private set; }

        public UnitVector3 Axis0 { get; private set; }

        public UnitVector3 Axis1 { get; private set; }

        public double Extent0 { get; private set; }

        public double Extent1 { get; private set; }
    }

    /// <summary>A circle in the plane of two perpendicular axes; angle 0 lies on Axis0, a quarter turn on Axis1.</summary>
    [Serializable]
    public struct Circle3
    {
        public Circle3(Vector3 center, UnitVector3 axis0, UnitVector3 axis1, double radius)
            : this()
        {
            Center = center;
            Axis0 = axis0;
            Axis1 = axis1;
            Radius = radius;
        }

        public Vector3 Center { get; private set; }

        public UnitVector3 Axis0 { get; private set; }

        public UnitVector3 Axis1 { get; private set; }

        public double Radius { get; private set; }

        /// <summary>
        /// Computes Center + Radius * (cos a * Axis0 + sin a * Axis1). With the centre at the
        /// origin, axes UnitX and UnitY, radius 2 and a quarter turn, cos is about 6e-17 and sin is
        /// 1, giving about (0, 2, 0). Only perpendicular axes trace a true circle.
        /// </summary>
        public Vector3 GetEdgePoint(Angle angle)
        {
            return Center + (Radius * ((Math.Cos(angle.Radians) * Axis0) + (Math.Sin(angle.Radians) * Axis1)));
        }
    }

    /// <summary>The part of a circle from StartAngle through StartAngle + DeltaAngle.</summary>
    [Serializable]
    public struct Arc3
    {
        public Arc3(Circle3 circle, Angle startAngle, Angle deltaAngle)
            : this()
        {
            Circle = circle;
            StartAngle = startAngle;
            DeltaAngle = deltaAngle;
        }

        public Circle3 Circle { get; private set; }

        public Angle StartAngle { get; private set; }

        public Angle DeltaAngle { get; private set; }

        public Vector3 StartPoint
        {
            get { return Circle.GetEdgePoint(StartAngle); }
        }

        public Vector3 EndPoint
        {
            // The end angle is StartAngle + DeltaAngle, so a negative delta runs the arc the other
            // way round.
            get { return Circle.GetEdgePoint(StartAngle + DeltaAngle); }
        }

        /// <summary>The point at the given fraction (0..1) of the arc.</summary>
        internal Vector3 PointAt(double fraction)
        {
            // The angle is interpolated linearly: with start 0 and delta π, fraction 0.5 gives the
            // point at π/2. Fractions outside 0..1 are not clamped and reach past the ends of the
            // arc.
            return Circle.GetEdgePoint(Angle.FromRadians(StartAngle.Radians + (fraction * DeltaAngle.Radians)));
        }
    }
}
