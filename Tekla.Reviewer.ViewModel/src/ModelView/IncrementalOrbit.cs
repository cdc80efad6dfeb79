/*
 * Orbits the camera around a pivot in steps driven by joystick input. Initialize must run before
 * Action: it snapshots the camera, picks the pivot and records the pivot's offset along the
 * camera's direction, right and up axes. Each Action changes the stored spherical angles and
 * rebuilds direction and up. It then places the camera so the pivot keeps that offset and animates
 * to the result over 250 ms.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Orbit implementation based on gimbal.
  /// </summary>
  [Export(typeof(IncrementalOrbit))]
  public class IncrementalOrbit: IJoystickAction
  {
    private readonly TimeSpan duration = TimeSpan.FromMilliseconds(250);
    private const double MinAngle = 0.0;
    private const double MaxAngle = Math.PI;
    private const double RotationIncrement = 7.853981633974483;

    private Vector3 rotationPoint;
    private Camera originalCamera;
    private Camera currentCamera;
    private Vector2 sphericalDirection;

    public void Initialize(GeometryPoint geometry = null)
    {
      this.originalCamera = new Camera(this.Workspace.Camera);
      this.currentCamera = new Camera(this.Workspace.Camera);

      // The pivot is the given point, else the geometry at the view centre, else the point 100
      // units along the central ray.
      var point = geometry ?? this.Workspace.Manipulator.GeometryOnMiddlePoint;
      if (point != null)
        this.rotationPoint = point.Point;
      else
        this.rotationPoint = this.Workspace.Manipulator.ViewToWorld(this.Workspace.Manipulator.ViewSize / 2).GetPointAt(100.0);

      var rayDirection = this.rotationPoint - this.originalCamera.Location;
      // For example, a pivot 500 units straight ahead gives a scale of (500, 0, 0).
      this.scale = new Vector3(rayDirection.Dot(this.originalCamera.Direction), rayDirection.Dot(this.originalCamera.Right), rayDirection.Dot(this.originalCamera.Up));

      this.sphericalDirection = this.originalCamera.Direction.DirectionToSpherical(this.originalCamera.Up);
    }

    private Vector3 scale = new Vector3(1, 1, 1);

    public void Action(Vector2 direction)
    {
      // The polar angle is clamped to 0..π while the azimuth is unbounded, and steps accumulate
      // across calls.
      this.sphericalDirection.X = Math.Max(MinAngle, Math.Min(this.sphericalDirection.X - direction.Y * RotationIncrement, MaxAngle));
      this.sphericalDirection.Y = this.sphericalDirection.Y - direction.X * RotationIncrement;

      this.currentCamera.Direction = this.sphericalDirection.SphericalToDirection();
      this.currentCamera.Up = new Vector2(this.sphericalDirection.X - Math.PI / 2, this.sphericalDirection.Y).SphericalToDirection();

      var spherical = new Vector2(this.sphericalDirection.X - Math.PI / 2, this.sphericalDirection.Y);
      var vUp = spherical.SphericalToDirection();
      var vDirection = this.sphericalDirection.SphericalToDirection();
      var vRight = vDirection.Cross(vUp);

      // Subtracting the stored offset from the pivot in the new frame keeps the pivot at the same
      // camera-relative position.
      this.currentCamera.Location = this.rotationPoint - vDirection * (this.scale.X) - vRight * (this.scale.Y) - vUp * (this.scale.Z);

      this.Workspace.Manipulator.AnimateCamera(this.currentCamera, this.duration);
    }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }
  }
}
