/*
 * Maps between 3D world points and 2D view coordinates for one camera, in the perspective or
 * orthogonal mode chosen at construction. View coordinates run from the top-left corner, with x
 * growing right, y growing down and the centre at viewSize / 2. WorldToView projects points and
 * segments onto the view. PointAsRay and ConvertViewToWorld go the other way and give the world
 * ray through a view position. CalculateMarkupDeltaVectors and CreateClippingPlanes use that ray
 * to measure the view on a plane and to bound a small screen square with four planes. The
 * constructors set every field, and nothing changes them afterwards.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  internal class ViewProjection
  {
    private readonly Vector3 cameraLocation;
    private readonly UnitVector3 cameraDirection;
    private readonly UnitVector3 cameraUpVector;
    /// <summary>
    /// Found as cameraDirection × cameraUpVector and normalized by UnitCross, so it is
    /// perpendicular to both.
    /// </summary>
    private readonly UnitVector3 cameraRightVector;

    /// <summary>
    /// Full view angle, spread across the longer side of the view. Only the perspective constructor
    /// sets it.
    /// </summary>
    private readonly Angle viewAngle;

    /// <summary>
    /// World units per view unit in orthogonal mode. Only the orthogonal constructor sets it.
    /// </summary>
    private readonly double viewScale;

    private readonly Vector2 viewSize;

    /// <summary>
    /// Selects which branch each conversion method takes.
    /// </summary>
    private readonly bool isPerspective;

    internal ViewProjection(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Angle viewAngle, Vector2 viewSize)
    {
      this.cameraLocation = cameraLocation;
      this.cameraDirection = cameraDirection;
      this.cameraUpVector = cameraUpVector;
      this.cameraRightVector = cameraDirection.UnitCross(this.cameraUpVector);

      this.viewAngle = viewAngle;

      this.viewSize = viewSize;
      this.isPerspective = true;
    }

    internal ViewProjection(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, double viewScale, Vector2 viewSize)
    {
      this.cameraLocation = cameraLocation;
      this.cameraDirection = cameraDirection;
      this.cameraUpVector = cameraUpVector;
      this.cameraRightVector = cameraDirection.UnitCross(this.cameraUpVector);

      this.viewScale = viewScale;

      this.viewSize = viewSize;
      this.isPerspective = false;
    }

    public Vector2 ViewSize
    {
      get { return this.viewSize; }
    }

    public static ViewProjection CreatePerspective(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Angle viewAngle, Vector2 viewSize)
    {
      return new ViewProjection(cameraLocation, cameraDirection, cameraUpVector, viewAngle, viewSize);
    }

    /// <summary>
    /// viewScale must be non-zero, because WorldToView divides by it.
    /// </summary>
    public static ViewProjection CreateOrhogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, double viewScale, Vector2 viewSize)
    {
      return new ViewProjection(cameraLocation, cameraDirection, cameraUpVector, viewScale, viewSize);
    }

    public Vector2 WorldToView(Vector3 position)
    {
      if (this.isPerspective)
      {
        // Expresses the point in camera coordinates: x to the right, y up and z as the depth along
        // the view direction.
        Vector3 vVector = position - this.cameraLocation;

        double y = vVector.Dot(this.cameraUpVector);
        double x = vVector.Dot(this.cameraRightVector);
        double z = vVector.Dot(this.cameraDirection);

        // Points behind the camera, or nearer than 1e-7 in depth, can't be projected.
        // Vector2.MaxValue marks this case, and the segment overload tests for it.
        if (z < 1e-07)
        {
          return Vector2.MaxValue;
        }

        // The distance from the eye to the image plane in view units, chosen so that half the
        // longer side spans half the view angle. Example: an 800×600 view at 90° gives 400 / tan
        // 45° = 400.
        double viewDistance = this.viewSize.Y > this.viewSize.X ? (this.viewSize.Y / 2.0) / Math.Tan((this.viewAngle.Radians) / 2) : (this.viewSize.X / 2.0) / Math.Tan((this.viewAngle.Radians) / 2);

        // Scales by viewDistance / z, moves the result to the view centre and flips y so that
        // world up points to the top. Example with viewDistance 400 on an 800×600 view: x 100, y
        // 50, z 200 lands at (600, 200).
        return new Vector2((x * (viewDistance / z)) + this.viewSize.X / 2, -y * (viewDistance / z) + this.viewSize.Y / 2);
      }

      // Depth is ignored here, and offsets in the camera plane are divided by viewScale. Example:
      // an 800×600 view at scale 0.5 with offset right 10 and up 20 gives (420, 260).
      Vector3 offset = position - this.cameraLocation;
      double offsetUp = offset.Dot(this.cameraUpVector);
      double offsetRight = offset.Dot(this.cameraRightVector);

      return new Vector2((this.viewSize.X / 2 + (offsetRight / this.viewScale)), (this.viewSize.Y / 2 - (offsetUp / this.viewScale)));
    }

    /// <summary>
    /// Returns null when either end can't be projected.
    /// </summary>
    public Segment2? WorldToView(Segment3 segment)
    {
      Vector2 start = this.WorldToView(segment.NegativeEnd);
      if (start.Equals(Vector2.MaxValue))
      {
        return null;
      }

      Vector2 end = this.WorldToView(segment.PositiveEnd);
      if (end.Equals(Vector2.MaxValue))
      {
        return null;
      }

      Vector2 direction = end - start;
      double length = direction.Length;

      // Two ends on the same view point give no direction, so the direction falls back to UnitX
      // with a half length of zero.
      if (!direction.TryGetNormalized(out var unitDirection))
      {
        unitDirection = UnitVector2.UnitX;
      }

      // Segment2 takes a centre, a unit direction and a half length. Example: start (0,0) and end
      // (6,8) give centre (3,4), direction (0.6,0.8) and half length 5.
      return new Segment2((end + start) / 2.0, unitDirection, length / 2.0);
    }

    /// <summary>
    /// Inverts WorldToView. A perspective ray starts at the camera and passes through the view
    /// point placed on the image plane at viewDistance. An orthogonal ray starts at the view point
    /// shifted in the camera plane and keeps the camera direction. In both modes the view centre
    /// yields a ray along cameraDirection.
    /// </summary>
    public Ray3 PointAsRay(Vector2 viewPosition)
    {
      if (this.isPerspective)
      {
        double viewDistance = this.viewSize.Y > this.viewSize.X ? (this.viewSize.Y / 2.0) / Math.Tan((this.viewAngle.Radians) / 2) : (this.viewSize.X / 2.0) / Math.Tan((this.viewAngle.Radians) / 2);
        double x = viewPosition.X - this.viewSize.X / 2;
        // Flips view y back, so that a smaller view y points upward in the world.
        double y = -(viewPosition.Y - this.viewSize.Y / 2);
        return new Ray3(this.cameraLocation, (this.cameraDirection * viewDistance + this.cameraRightVector * x + this.cameraUpVector * y).GetNormalized());
      }

      double centerX = this.viewSize.X / 2;
      double centerY = this.viewSize.Y / 2;

      // The minus on the up term mirrors the y flip in WorldToView.
      Vector3 offsetVector = (this.cameraRightVector * ((viewPosition.X - centerX) * this.viewScale)) - (this.cameraUpVector * ((viewPosition.Y - centerY) * this.viewScale));
      return new Ray3(this.cameraLocation + offsetVector, this.cameraDirection);
    }

    /// <summary>
    /// Gives the world vectors that span the full view width (deltaX) and height (deltaY), each
    /// twice the offset from the view centre to the middle of the right edge or the top edge.
    /// deltaY therefore points up. In perspective mode these are measured in the plane facing the
    /// camera through position. The method returns false only when the centre ray misses that
    /// plane.
    /// </summary>
    public bool CalculateMarkupDeltaVectors(ModelSharingFoundation.Data.PositionVector position, out Vector3 deltaX, out Vector3 deltaY)
    {
      if (this.isPerspective)
      {
        var plane = new Plane3(this.cameraDirection, (Vector3)position);

        Vector3? origin = IntersectionRay3.IntersectionWith(new Ray3(this.cameraLocation, this.cameraDirection), plane);
        if (!origin.HasValue)
        {
          deltaX = Vector3.Zero;
          deltaY = Vector3.Zero;
          return false;
        }

        var pointX = new Vector2(this.viewSize.X, this.viewSize.Y / 2.0);
        Vector3 originX = IntersectionRay3.IntersectionWith(this.PointAsRay(pointX), plane).GetValueOrDefault();
        deltaX = (originX - origin.Value) * 2;

        var pointY = new Vector2(this.viewSize.X / 2.0, 0);
        Vector3 originY = IntersectionRay3.IntersectionWith(this.PointAsRay(pointY), plane).GetValueOrDefault();
        deltaY = (originY - origin.Value) * 2;
      }
      else
      {
        // Orthogonal rays are parallel, so the offset of each edge ray's origin from the camera
        // gives the span directly, and position is not used. Example: width 800 at scale 0.5 gives
        // deltaX of length 400 along the right vector.
        var pointX = new Vector2(this.viewSize.X, this.viewSize.Y / 2.0);
        Ray3 rayX = this.PointAsRay(pointX);
        deltaX = (rayX.Origin - this.cameraLocation) * 2;

        var pointY = new Vector2(this.viewSize.X / 2.0, 0);
        Ray3 rayY = this.PointAsRay(pointY);
        deltaY = (rayY.Origin - this.cameraLocation) * 2;
      }

      return true;
    }

    /// <summary>
    /// Converts angles to view units by spreading the view angle evenly over the longer side and
    /// scaling it down for the shorter side. The result is zero when the angle is under one degree
    /// or either side is under one unit. Example: 800×600 at 60°: 15° horizontally gives 200, and
    /// the vertical angle becomes 45°, so 15° vertically also gives 200.
    /// </summary>
    public void ConvertDegreesToCoordinates(double degreeX, double degreeY, out double x, out double y)
    {
      double viewDegreesX = this.viewAngle.Degrees;
      if (viewDegreesX < 1 || this.viewSize.X < 1 || this.viewSize.Y < 1)
      {
        x = y = 0;
        return;
      }

      if (this.viewSize.X > this.viewSize.Y)
      {
        x = (degreeX / viewDegreesX) * this.viewSize.X;
        viewDegreesX *= this.viewSize.Y / this.viewSize.X;
        y = (degreeY / viewDegreesX) * this.viewSize.Y;
        return;
      }

      // Portrait or square view: the full angle applies to the height instead.
      y = (degreeY / viewDegreesX) * this.viewSize.Y;
      viewDegreesX *= this.viewSize.X / this.viewSize.Y;
      x = (degreeX / viewDegreesX) * this.viewSize.X;
    }

    public PositionVector GetViewDependentMarkupOrigo()
    {
      // The point 10 world units in front of the camera along its view direction.
      return new PositionVector(this.cameraLocation + 10 * this.cameraDirection);
    }

    /// <summary>
    /// Splits the view angle between the axes in proportion to the sides, as
    /// ConvertDegreesToCoordinates does. When either side is under one unit, both axes get the full
    /// angle. Example: 800×600 at 60° gives 60° and 45°.
    /// </summary>
    public void GetPerspectiveViewDegrees(out double viewDegreesX, out double viewDegreesY)
    {
      if (this.viewSize.X < 1 || this.viewSize.Y < 1)
      {
        viewDegreesX = viewDegreesY = this.viewAngle.Degrees;
        return;
      }

      if (this.viewSize.X > this.viewSize.Y)
      {
        viewDegreesX = this.viewAngle.Degrees;
        viewDegreesY = this.viewAngle.Degrees * (this.viewSize.Y / this.viewSize.X);
        return;
      }

      viewDegreesX = this.viewAngle.Degrees * (this.viewSize.X / this.viewSize.Y);
      viewDegreesY = this.viewAngle.Degrees;
    }

    /// <summary>
    /// Bounds the square of ±tolerance view units around viewPosition with four world planes, one
    /// per side, each built from the rays through two neighbouring corners. Corner names use 0 for
    /// the minimum and 1 for the maximum coordinate. The pairs follow one loop around the square,
    /// p1x0 → p0x0 → p0x1 → p1x1 → p1x0, so all four sides are taken in the same rotation
    /// direction.
    /// </summary>
    public IList<Plane3> CreateClippingPlanes(Vector2 viewPosition, double tolerance)
    {
      Vector2 minPoint = viewPosition + new Vector2(-tolerance, -tolerance);
      Vector2 maxPoint = viewPosition + new Vector2(tolerance, tolerance);

      var p0x0 = new Vector2(minPoint.X, minPoint.Y);
      this.ConvertViewToWorld(p0x0, out var p0x0Location, out var p0x0Direction);

      var p1x0 = new Vector2(maxPoint.X, minPoint.Y);
      this.ConvertViewToWorld(p1x0, out var p1x0Location, out var p1x0Direction);

      var p0x1 = new Vector2(minPoint.X, maxPoint.Y);
      this.ConvertViewToWorld(p0x1, out var p0x1Location, out var p0x1Direction);

      var p1x1 = new Vector2(maxPoint.X, maxPoint.Y);
      this.ConvertViewToWorld(p1x1, out var p1x1Location, out var p1x1Direction);

      return new List<Plane3>
      {
        this.PlaneFromTwoPointVectors(p1x0Location, p1x0Direction, p0x0Location, p0x0Direction),
        this.PlaneFromTwoPointVectors(p0x1Location, p0x1Direction, p1x1Location, p1x1Direction),
        this.PlaneFromTwoPointVectors(p1x1Location, p1x1Direction, p1x0Location, p1x0Direction),
        this.PlaneFromTwoPointVectors(p0x0Location, p0x0Direction, p0x1Location, p0x1Direction)
      };
    }

    private static bool SameValues(double d1, double d2)
    {
      return Math.Abs(d1 - d2) < 1e-06;
    }

    private static bool SameValues(Vector3 v1, Vector3 v2)
    {
      return SameValues(v1.X, v2.X) && SameValues(v1.Y, v2.Y) && SameValues(v1.Z, v2.Z);
    }

    private static bool SameValues(UnitVector3 v1, UnitVector3 v2)
    {
      return SameValues(v1.X, v2.X) && SameValues(v1.Y, v2.Y) && SameValues(v1.Z, v2.Z);
    }

    /// <summary>
    /// Gives the same ray as PointAsRay, returned as a separate origin and unit direction.
    /// </summary>
    private void ConvertViewToWorld(Vector2 viewPosition, out Vector3 origin, out UnitVector3 direction)
    {
      if (this.isPerspective)
      {
        Angle halfViewAngle = this.viewAngle / 2.0;

        double viewDistance = this.ViewSize.Y > this.ViewSize.X ? (this.ViewSize.Y / 2.0) / halfViewAngle.Tan : (this.ViewSize.X / 2.0) / halfViewAngle.Tan;
        double x = viewPosition.X - this.viewSize.X / 2;
        double y = -(viewPosition.Y - this.viewSize.Y / 2);

        direction = (this.cameraDirection * viewDistance + this.cameraRightVector * x + this.cameraUpVector * y).GetNormalized();
        origin = this.cameraLocation;
        return;
      }

      double centerX = this.viewSize.X / 2;
      double centerY = this.viewSize.Y / 2;

      Vector3 offsetVector = (this.cameraRightVector * ((viewPosition.X - centerX) * this.viewScale)) - (this.cameraUpVector * ((viewPosition.Y - centerY) * this.viewScale));
      origin = this.cameraLocation + offsetVector;
      direction = this.cameraDirection;
    }

    /// <summary>
    /// The normal is direction1 crossed with direction2, or with the unit vector between the
    /// origins when both directions are exactly equal, as in orthogonal mode. Perspective rays
    /// share the camera as origin, so their directions carry the side. Either way the normal is
    /// perpendicular to both rays.
    /// </summary>
    private Plane3 PlaneFromTwoPointVectors(Vector3 location1, UnitVector3 direction1, Vector3 location2, UnitVector3 direction2)
    {
      UnitVector3 normal;
      if (direction1.X == direction2.X && direction1.Y == direction2.Y && direction1.Z == direction2.Z)
      {
        normal = (location2 - location1).GetNormalized();
      }
      else
      {
        normal = direction2;
      }

      // The plane passes through location1 and has a normal perpendicular to both rays, so it
      // contains both.
      return new Plane3(direction1.UnitCross(normal), location1);
    }
  }
}
