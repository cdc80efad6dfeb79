/*
 * Holds the state of a viewport camera: location, view direction, up vector, projection type, view
 * angle and view scale. Each value lives in a private field behind a virtual property, so a
 * subclass can override the setters and act on every change. New cameras start with the defaults
 * set in the parameterless constructor, or take their values from the copy constructor or Clone.
 * Equals compares all six values exactly, while EqualsWithTolerance relaxes only the three
 * vectors.
 */
using System;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.Services
{
  /// <summary>
  ///   Model view base class
  /// </summary>
  public class ViewportCamera : IEquatable<ViewportCamera>, ICloneable
  {
    #region Fields
    /// <summary>
    /// Largest length of a difference vector that EqualsWithTolerance still counts as equal. For
    /// example, locations that differ by (0.000003, 0.000004, 0) give a length of 0.000005, which
    /// is below the limit, so they match.
    /// </summary>
    protected const double Tolerance = 0.00001;
    private Vector3 _location;
    private UnitVector3 _direction;
    private UnitVector3 _vectorUp;
    private ViewProjectionType _projectionType;
    private double _viewScale;
    private double _viewAngle;
    #endregion

    #region Constructors
    /// <summary>
    /// Default camera: perspective, at the origin, looking along +Y with +Z up, a 45 degree view
    /// angle and a scale of 1.
    /// </summary>
    public ViewportCamera()
    {
      _location = Vector3.Zero;
      _direction = UnitVector3.UnitY;
      _vectorUp = UnitVector3.UnitZ;
      _projectionType = ViewProjectionType.Perspective;
      _viewAngle = 45.0;
      _viewScale = 1.0;
    }

    /// <summary>
    /// Reads the source through its properties, so a subclass's getters decide the copied values. A
    /// null other throws NullReferenceException on the first access.
    /// </summary>
    public ViewportCamera(ViewportCamera other)
    {
      _location = other.Location;
      _direction = other.Direction;
      _vectorUp = other.VectorUp;
      _projectionType = other.ProjectionType;
      _viewAngle = other.ViewAngle;
      _viewScale = other.ViewScale;
    }
    #endregion

    #region Public methods

    public ViewportCamera Clone()
    {
      // Always returns a plain ViewportCamera, even when called on a subclass. It rebuilds each
      // vector from its components, and the object initializer assigns values through the base
      // property setters.
      return new ViewportCamera
        {
          Location = new Vector3(Location.X, Location.Y, Location.Z),
          Direction = new UnitVector3(Direction.X, Direction.Y, Direction.Z),
          VectorUp = new UnitVector3(VectorUp.X, VectorUp.Y, VectorUp.Z),
          ProjectionType = ProjectionType,
          ViewAngle = ViewAngle,
          ViewScale = ViewScale
        };
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    #region Equals
    public override bool Equals(object obj)
    {
      // The type test makes null and objects of other types return false before the typed overload
      // runs.
      return obj is ViewportCamera && Equals(obj as ViewportCamera);
    }

    public bool Equals(ViewportCamera other)
    {
      if (other == null)
      {
        return false;
      }

      // The view angle and scale are compared with exact ==, here and also in EqualsWithTolerance.
      var projectionequal = (ProjectionType == other.ProjectionType) &&
        (ViewAngle == other.ViewAngle) &&
        (ViewScale == other.ViewScale);

      var locequal = Location.Equals(other.Location);
      var direqual = Direction.Equals(other.Direction);
      var vupequal = VectorUp.Equals(other.VectorUp);
      if (projectionequal && locequal && direqual && vupequal)
      {
        return true;
      }

      return false;
    }

    public bool EqualsWithTolerance(ViewportCamera other)
    {
      if (other == null)
      {
        return false;
      }

      var projectionequal = (ProjectionType == other.ProjectionType) &&
        (ViewAngle == other.ViewAngle) &&
        (ViewScale == other.ViewScale);

      var loc = Location - other.Location;
      var locequal = Math.Abs(loc.Length) < Tolerance;
      // The unit vectors are cast to Vector3 so that they can be subtracted and the length of the
      // difference measured.
      var dir = (Vector3)Direction - (Vector3)other.Direction;
      var direqual = Math.Abs(dir.Length) < Tolerance;
      var vup = (Vector3)VectorUp - (Vector3)other.VectorUp;
      var vupequal = Math.Abs(vup.Length) < Tolerance;

      if (projectionequal && locequal && direqual && vupequal)
      {
        return true;
      }

      return false;
    }

    public override int GetHashCode()
    {
      // Adds together the hashes of the same six values that Equals compares, so the order in
      // which they are combined has no effect on the result.
      return Location.GetHashCode() + Direction.GetHashCode() + VectorUp.GetHashCode() + ProjectionType.GetHashCode() + ViewAngle.GetHashCode() + ViewScale.GetHashCode();
    }
    #endregion
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the camera location.
    /// </summary>
    /// <value>The location.</value>
    public virtual Vector3 Location
    {
      get { return _location; }
      set { _location = value; }
    }

    /// <summary>
    /// Gets or sets the camera direction.
    /// </summary>
    /// <value>The direction.</value>
    public virtual UnitVector3 Direction
    {
      get { return _direction; }
      set { _direction = value; }
    }

    /// <summary>
    /// Gets or sets the camera's vector up.
    /// </summary>
    /// <value>The vector up.</value>
    public virtual UnitVector3 VectorUp
    {
      get { return _vectorUp; }
      set { _vectorUp = value; }
    }

    /// <summary>
    /// Gets or sets the projection type of the camera.
    /// </summary>
    /// <value>The type of the projection.</value>
    public virtual ViewProjectionType ProjectionType
    {
      get { return _projectionType; }
      set { _projectionType = value; }
    }

    /// <summary>
    /// Gets or sets the view scale.
    /// </summary>
    /// <value>The view scale.</value>
    public virtual double ViewScale
    {
      get { return _viewScale; }
      set { _viewScale = value; }
    }

    /// <summary>
    /// Gets or sets the view angle.
    /// </summary>
    /// <value>The view angle.</value>
    public virtual double ViewAngle
    {
      get { return _viewAngle; }
      set { _viewAngle = value; }
    }
    #endregion
  }
}
