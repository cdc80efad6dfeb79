using System;
using System.Collections.Generic;
using System.ComponentModel;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Interactor;

namespace Tekla.Reviewer.Services
{
  /// <summary>
  /// Every property setter goes through the IInteractorCamera setters, so a real change raises
  /// PropertyChanged and then calls the observers. Assigning the current value raises nothing.
  /// Picking and hit testing are delegated to the View passed to the constructor.
  /// </summary>
  public class InteractorCamera : ViewportCamera, IInteractorCamera, INotifyPropertyChanged
  {
    #region Properties

    /// <summary>
    /// Passes the current direction and up vector, so one orientation notification carries all
    /// three values.
    /// </summary>
    public override Vector3 Location
    {
      get { return base.Location; }
      set
      {
        ((IInteractorCamera)this).SetCameraOrientation(value, Direction, VectorUp);
      }
    }

    public override UnitVector3 Direction
    {
      get { return base.Direction; }
      set
      {
        ((IInteractorCamera)this).SetCameraOrientation(Location, value, VectorUp);
      }
    }

    public override UnitVector3 VectorUp
    {
      get { return base.VectorUp; }
      set
      {
        ((IInteractorCamera)this).SetCameraOrientation(Location, Direction, value);
      }
    }

    public override ViewProjectionType ProjectionType
    {
      get { return base.ProjectionType; }
      set
      {
        ((IInteractorCamera)this).SetProjectionType(value);
      }
    }

    public override double ViewScale
    {
      get
      {
        return base.ViewScale;
      }
      set
      {
        ((IInteractorCamera)this).SetCameraViewScale(value);
      }
    }

    public override double ViewAngle
    {
      get
      {
        return base.ViewAngle;
      }
      set
      {
        ((IInteractorCamera)this).SetCameraViewAngle(value);
      }
    }

    #endregion

    #region Fields

    private readonly List<IInteractorCameraObserver> _observers = new List<IInteractorCameraObserver>();
    private readonly View _referenceModelView;

    #endregion

    public event PropertyChangedEventHandler PropertyChanged;

    public InteractorCamera(View view)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }
      _referenceModelView = view;
      foreach (var observer in _observers)
      {
        observer.OnProjectionTypeChanged(this, ProjectionType);
      }

      foreach (var observer in _observers)
      {
        observer.OnViewScaleChanged(this, ViewScale);
      }
    }

    /// <summary>
    /// Sets the interactor camera.
    /// </summary>
    /// <param name="newCamera">The new camera.</param>
    /// <param name="lockUpVector">if set to <c>true</c> [lock up vector].</param>
    /// <exception cref="System.ArgumentNullException">newCamera is null</exception>
    public virtual void SetCamera(ViewportCamera newCamera, bool lockUpVector = false)
    {
      if (newCamera == null)
      {
        throw new ArgumentNullException("newCamera");
      }

      // Each assignment notifies observers on its own. Observers can therefore see the new
      // projection, angle or scale while the old orientation is still set. Orientation is applied
      // last, in a single call.
      ProjectionType = newCamera.ProjectionType;
      ViewAngle = newCamera.ViewAngle;
      ViewScale = newCamera.ViewScale;
      ((IInteractorCamera)this).SetCameraOrientation(newCamera.Location,
        newCamera.Direction,
        newCamera.VectorUp);
    }

    #region IInteractorCamera Members
    /// <summary>
    /// Gets the camera position.
    /// </summary>
    /// <value>
    /// The camera position.
    /// </value>
    Vector3 IInteractorCamera.CameraLocation
    {
      get { return Location; }
    }

    /// <summary>
    /// Gets the camera direction.
    /// </summary>
    /// <value>
    /// The camera direction.
    /// </value>
    UnitVector3 IInteractorCamera.CameraDirection
    {
      get { return Direction; }
    }

    /// <summary>
    /// Gets the camera up vector.
    /// </summary>
    /// <value>
    /// The camera up vector.
    /// </value>
    UnitVector3 IInteractorCamera.CameraUpVector
    {
      get { return VectorUp; }
    }

    /// <summary>
    /// Gets the camera right vector.
    /// </summary>
    /// <value>
    /// The camera right vector.
    /// </value>
    UnitVector3 IInteractorCamera.CameraRightVector
    {
      // Normalized Direction x Up. With the defaults (+Y forward, +Z up) this is +X.
      get { return Direction.UnitCross(VectorUp); }
    }

    /// <summary>
    /// Gets the type of the projection.
    /// </summary>
    /// <value>
    /// The type of the projection.
    /// </value>
    ProjectionType IInteractorCamera.ProjectionType
    {
      get { return base.ProjectionType; }
    }

    /// <summary>
    /// Gets the camera view angle.
    /// </summary>
    /// <value>
    /// The camera view angle.
    /// </value>
    double IInteractorCamera.CameraViewAngle
    {
      get { return ViewAngle; }
    }

    /// <summary>
    /// Gets the camera view scale.
    /// </summary>
    /// <value>
    /// The camera view scale.
    /// </value>
    double IInteractorCamera.CameraViewScale
    {
      get { return ViewScale; }
    }

    /// <summary>
    /// Sets the camera orientation.
    /// </summary>
    /// <param name="newCameraLocation">New camera location.</param>
    /// <param name="newCameraDirection">New camera direction.</param>
    /// <param name="newCameraUpVector">New camera up vector.</param>
    void IInteractorCamera.SetCameraOrientation(Vector3 newCameraLocation, UnitVector3 newCameraDirection, UnitVector3 newCameraUpVector)
    {
      // Components are compared exactly, so any floating point difference counts as a change.
      // PropertyChanged fires once per changed component. Observers are then called once with all
      // three new values, including the unchanged ones.
      var changed = false;
      if (!Location.Equals(newCameraLocation))
      {
        changed = true;
        base.Location = newCameraLocation;
        OnPropertyChanged("Location");
      }

      if (!Direction.Equals(newCameraDirection))
      {
        changed = true;
        base.Direction = newCameraDirection;
        OnPropertyChanged("Direction");
      }

      if (!VectorUp.Equals(newCameraUpVector))
      {
        changed = true;
        base.VectorUp = newCameraUpVector;
        OnPropertyChanged("VectorUp");
      }

      if (changed)
      {
        foreach (var observer in _observers)
        {
          observer.OnCameraOrientationChanged(this, newCameraLocation, newCameraDirection, newCameraUpVector);
        }
      }
    }

    /// <summary>
    /// Sets the camera view scale.
    /// </summary>
    /// <param name="scale">The scale.</param>
    void IInteractorCamera.SetCameraViewScale(double scale)
    {
      // Exact comparison: assigning the current scale notifies nobody.
      if (!ViewScale.Equals(scale))
      {
        base.ViewScale = scale;
        OnPropertyChanged("ViewScale");
        foreach (var observer in _observers)
        {
          observer.OnViewScaleChanged(this, scale);
        }
      }
    }

    /// <summary>
    /// Sets the camera view angle.
    /// </summary>
    /// <param name="angle">The angle.</param>
    void IInteractorCamera.SetCameraViewAngle(double angle)
    {
      if (!ViewAngle.Equals(angle))
      {
        base.ViewAngle = angle;
        OnPropertyChanged("ViewAngle");
        foreach (var observer in _observers)
        {
          observer.OnViewAngleChanged(this, angle);
        }
      }
    }

    /// <summary>
    /// Sets the type of the camera projection.
    /// </summary>
    /// <param name="projectionType">Type of the projection.</param>
    void IInteractorCamera.SetProjectionType(ProjectionType projectionType)
    {
      if (base.ProjectionType != projectionType)
      {
        base.ProjectionType = projectionType;
        OnPropertyChanged("ProjectionType");
        foreach (var observer in _observers)
        {
          observer.OnProjectionTypeChanged(this, projectionType);
        }
      }
    }

    #endregion

    #region Public Interface

    /// <summary>
    /// Makes geometry pick to the viewport at the given mouse position. Picked geometric position is
    /// returned as a world coordinate position. The method
    /// snapping-off the drawing projection level geometry and draw style geometry (surface and handle),
    /// so the method only picks the original project geometry.
    /// </summary>
    /// <param name="mousePos">Mouse position in view coordinates.</param>
    /// <param name="viewSize">Size of the view in view coordinates.</param>
    /// <param name="position">The picked geometry position in world coordinatates or <code>null</code> if nothing picked.</param>
    /// <returns>True if an object was hit by the pick ray</returns>
    public bool GeometryPick(Vector2 mousePos, Vector2 viewSize, out Vector3 position)
    {
      UnitVector3? normal;
      // Any projection other than ViewParallel is picked as perspective. Parallel picks use
      // ViewScale, perspective picks use ViewAngle. The picked normal is discarded here.
      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        return _referenceModelView.GeometryPickOrthogonal(Location, Direction, VectorUp, mousePos, viewSize, ViewScale, true, out position, out normal);
      }
      return _referenceModelView.GeometryPickPerspective(Location, Direction, VectorUp, mousePos, viewSize, ViewAngle, true, out position, out normal);
    }

    /// <summary>
    /// Makes geometry pick to the viewport at the given mouse position. Picked geometric position and normal are
    /// returned as a world coordinate position and normal. The method
    /// snapping-off the drawing projection level geometry and draw style geometry (surface and handle),
    /// so the method only picks the original project geometry.
    /// </summary>
    /// <param name="mousePos">Mouse position in view coordinates.</param>
    /// <param name="viewSize">Size of the view in view coordinates.</param>
    /// <param name="position">The picked geometry position in world coordinatates or <code>null</code> if nothing picked.</param>
    /// <param name="normal">The normal of the geometry that was picked or <code>null</code> if nothing picked.</param>
    /// <returns>True if an object was hit by the pick ray</returns>
    public bool GeometryPickWithNormal(Vector2 mousePos, Vector2 viewSize, out Vector3 position, out UnitVector3? normal)
    {
      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        return _referenceModelView.GeometryPickOrthogonal(Location, Direction, VectorUp, mousePos, viewSize, ViewScale, true, out position, out normal);
      }
      return _referenceModelView.GeometryPickPerspective(Location, Direction, VectorUp, mousePos, viewSize, ViewAngle, true, out position, out normal);
    }

    /// <summary>
    /// Convert the world point to view point (vice versa)
    /// </summary>
    /// <param name="worldPos">the world point</param>
    /// <param name="viewSize">the view control size</param>
    /// <param name="viewPos">out the view point</param>
    /// <returns>true if the convert success</returns>
    public bool ConvertWorldToView(ref Vector3 worldPos, ref Vector2 viewSize, out Vector2 viewPos)
    {
      // Both branches return true; the result does not report failure.
      viewPos = new Vector2(0, 0);
      // This has unit length only when Direction and VectorUp are perpendicular. Otherwise
      // horizontal offsets come out scaled.
      var rVector = Direction.Cross(VectorUp);

      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        var oDiff = worldPos - Location;
        var yVal = oDiff.Dot(VectorUp);
        var rVal = oDiff.Dot(rVector);

        // ViewScale is world units per pixel, measured from the view centre. Screen Y grows
        // downward, hence the minus. Example: view 800x600, point 100 units right and 50 up, scale
        // 0.5 gives (600, 200).
        viewPos.X = viewSize.X / 2 + rVal / ViewScale;
        viewPos.Y = viewSize.Y / 2 - yVal / ViewScale;
        return true;
      }
      
      // calculate the viewangle
      double viewAngleInRadians;
      // ViewAngle spans the longer screen side. In portrait it is turned into the angle across the
      // width. Example: 45 degrees on 600x800 gives 2*atan(tan(22.5)*0.75), about 34.5 degrees.
      if (viewSize.Y > viewSize.X) // from bottom to top is shorter than from left to right  
        viewAngleInRadians = 2 * Math.Atan(Math.Tan(DegreesToRadians(ViewAngle / 2)) * (viewSize.X / viewSize.Y));
      else
        viewAngleInRadians = DegreesToRadians(ViewAngle);

      var displayDistanceCenterToEdge = Math.Tan(viewAngleInRadians / 2);
      // Distance in pixels from the eye to the screen plane. For 800 wide at 45 degrees: 400 /
      // 0.4142, about 965.7.
      var largestDisplayDimension = viewSize.X / 2 / displayDistanceCenterToEdge;

      var objectDistance = worldPos - Location;
      // Depth along the view direction; the point must lie in front of the camera. At zero the
      // division below yields infinity or NaN.
      var objectToDisplyDistance = objectDistance.Dot(Direction);
      var objectXOffset =  - objectDistance.Dot(VectorUp);
      var objectYOffset = objectDistance.Dot(rVector);

      // Components are (offset along the right vector, negated offset along up), which matches
      // screen Y growing downward.
      var objectOffset = new Vector2(objectYOffset, objectXOffset);

      // Offsets are scaled by focal length over depth, then shifted to the view centre.
      viewPos = objectOffset * largestDisplayDimension / objectToDisplyDistance + (viewSize / 2);
      return true;
    }

    /// <summary>
    /// Convert the view point to world ray
    /// </summary>
    /// <param name="viewPos">the view point</param>
    /// <param name="viewSize">the view control size</param>
    /// <param name="origin">out ray origin</param>
    /// <param name="direction">out ray direction</param>
    /// <returns>true if the convert success</returns>
    public bool ConvertViewToWorld(ref Vector2 viewPos, ref Vector2 viewSize, out Vector3 origin, out UnitVector3 direction)
    {
      var rVector = Direction.Cross(VectorUp);

      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        var viewRelPos = viewPos - (viewSize / 2);
        // Inverse of the parallel branch of ConvertWorldToView: pixels times ViewScale give world
        // units. The ray origin moves in the view plane while the direction stays Direction.
        var tempOffset = (rVector * viewRelPos.X - VectorUp * viewRelPos.Y) * ViewScale;

        origin = Location + tempOffset;
        direction = Direction;
      }
      else
      {

        // calculate the viewangle
        double viewAngleInRadians;
        if (viewSize.Y > viewSize.X) // from bottom to top is shorter than from left to right  
          viewAngleInRadians = 2 * Math.Atan(Math.Tan(DegreesToRadians(ViewAngle / 2)) * (viewSize.X / viewSize.Y));
        else
          viewAngleInRadians = DegreesToRadians(ViewAngle);

        var x = viewPos.X - viewSize.X / 2;

        // Flipped so that positive y points along VectorUp.
        var y = -(viewPos.Y - viewSize.Y / 2);

        var displayDistanceCenterToEdge = Math.Tan(viewAngleInRadians / 2);
        var largestDisplayDimension = viewSize.X / 2 / displayDistanceCenterToEdge;

        // The ray runs from the eye through the pixel on a screen plane one focal length ahead. It
        // uses the same angle and focal rules as ConvertWorldToView.
        direction = ((Direction * largestDisplayDimension) + (rVector * x) + (VectorUp * y)).GetNormalized();
        origin = Location;
      }
      return true;
    }
    
    public DynamicClippingPlane GetClippingPlane(Vector2 viewPos, Vector2 viewSize, double tolerance)
    {
      double rayLength;

      var cp = (ProjectionType == ViewProjectionType.ViewParallel) ?
        _referenceModelView.HitTestDynamicClippingPlanesOrthogonal(Location, Direction, VectorUp, 
        viewPos, viewSize, ViewScale, out rayLength) :
        _referenceModelView.HitTestDynamicClippingPlanesPerspective(Location, Direction, VectorUp,
        viewPos, viewSize, ViewAngle, out rayLength);

      // Returns the plane only when the hit ray length is below the tolerance; otherwise null.
      return (rayLength < tolerance) ? cp : null;
    }

    public MarkupEntity GetMarkupEntity(Vector2 viewPos, Vector2 viewSize, double tolerance)
    {
      // A camera whose location is exactly the origin, including a camera still at its default
      // location, never reports a markup hit.
      if (Location.Equals(Vector3.Zero))
      {
        return null;
      }

      double rayLength;

      var selector = (ProjectionType == ViewProjectionType.ViewParallel) ?
        _referenceModelView.HitTestMarkupEntityOrthogonal(Location, Direction, VectorUp,
        viewPos, viewSize, ViewScale, out rayLength) :
        _referenceModelView.HitTestMarkupEntityPerspective(Location, Direction, VectorUp,
        viewPos, viewSize, ViewAngle, out rayLength);

      // Same tolerance rule as GetClippingPlane.
      return (rayLength < tolerance) ? selector : null;
    }

    /// <summary>
    /// Get the first selectable foreign object at the slected viewport mouse location
    /// </summary>
    /// <param name="viewPos">the mouse hit point</param>
    /// <returns>the hit foreign object, null if not found</returns>
    public ReferenceObject GetForeignObject(Vector2 viewPos, Vector2 viewSize, double tolerance)
    {
      var hitObject = default(ReferenceObject);

      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        hitObject = _referenceModelView.SingleSelectorOrthogonal(Location, Direction, VectorUp,
          viewPos, viewSize, ViewScale, tolerance);
      }
      else
      {
        hitObject = _referenceModelView.SingleSelectorPerspective(Location, Direction, VectorUp,
          viewPos, viewSize, ViewAngle, tolerance);
      }
      
      return hitObject;
    }

    /// <summary>
    /// Get the context of intersected foreign objects at the slected viewport mouse location
    /// </summary>
    /// <param name="viewPos">the mouse hit point</param>
    /// <returns>the hit foreign object context, null if nothing found</returns>
    public ReferenceObjectHitTestContext GetTolerationContext(Vector2 viewPos, Vector2 viewSize, double tolerance)
    {
      if (ProjectionType == ViewProjectionType.ViewParallel)
      {
        return _referenceModelView.HitTestReferenceObjectOrthogonal(Location, Direction, VectorUp, viewPos, viewSize, ViewScale, tolerance);
      }
      
      return _referenceModelView.HitTestReferenceObjectPerspective(Location, Direction, VectorUp, viewPos, viewSize, ViewAngle, tolerance);
    }

    /// <summary>
    /// Attaches the observer.
    /// </summary>
    /// <param name="observer">Observer to be attached.</param>
    /// <exception cref="System.ArgumentNullException">observer was <code>null</code>.</exception>
    public void AttachObserver(IInteractorCameraObserver observer)
    {
      if (observer == null)
      {
        throw new ArgumentNullException("observer");
      }
      // Duplicates are not filtered: an observer attached twice gets every notification twice.
      _observers.Add(observer);
    }

    /// <summary>
    /// Update observers
    /// </summary>
    public void UpdateObservers()
    {
      // Resends the full state to every observer whether or not anything changed. The order per
      // observer is orientation, projection, scale, angle.
      foreach (var observer in _observers)
      {
        observer.OnCameraOrientationChanged(this, Location, Direction, VectorUp);
        observer.OnProjectionTypeChanged(this, ProjectionType);
        observer.OnViewScaleChanged(this, ViewScale);
        observer.OnViewAngleChanged(this, ViewAngle);
      }
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// Convert degrees to radians
    /// </summary>
    /// <param name="degrees">a value in degrees</param>
    /// <returns>in radians</returns>
    private static double DegreesToRadians(double degrees)
    {
      // Example: 90 degrees gives PI/2.
      return (degrees / 360) * 2 * Math.PI;
    }
    #endregion

    protected virtual void OnPropertyChanged(string propertyName)
    {
      RaiseExtensions.Raise(PropertyChanged, this, propertyName);
    }
  }
}
