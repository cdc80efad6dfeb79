/*
 * Turns the camera in place from joystick input. Initialize snapshots the camera and converts its
 * direction and up to spherical angles. Each Action, which needs Initialize to have run first,
 * updates those angles and animates the camera over 250 ms without moving its location.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Implementation of the camera turning based on gimbal.
  /// </summary>
  [Export(typeof(IncrementalTurn))]
  public class IncrementalTurn: IJoystickAction
  {
    private readonly TimeSpan duration = TimeSpan.FromMilliseconds(250);
    private const double MinAngle = 0.0;
    private const double MaxAngle = Math.PI;
    private const double RotationIncrement = 7.853981633974483;

    private Camera originalCamera;
    private Camera currentCamera;
    private Vector2 sphericalDirection;

    public void Initialize(GeometryPoint geometry = null)
    {
      this.originalCamera = new Camera(this.Workspace.Camera);
      this.currentCamera = new Camera(this.Workspace.Camera);
      this.sphericalDirection = this.originalCamera.Direction.DirectionToSpherical(this.originalCamera.Up);
    }

    public void Action(Vector2 direction)
    {
      // Unlike IncrementalOrbit, the Y input is added to the polar angle; the result is clamped to
      // 0..π, while the azimuth stays unbounded and accumulates.
      this.sphericalDirection.X = Math.Max(MinAngle, Math.Min(this.sphericalDirection.X + direction.Y * RotationIncrement, MaxAngle));
      this.sphericalDirection.Y = this.sphericalDirection.Y - direction.X * RotationIncrement;

      this.currentCamera.Direction = this.sphericalDirection.SphericalToDirection();
      // Up uses the same azimuth with the polar angle reduced by π/2.
      this.currentCamera.Up = new Vector2(this.sphericalDirection.X - Math.PI / 2, this.sphericalDirection.Y).SphericalToDirection();

      this.Workspace.Manipulator.AnimateCamera(this.currentCamera, this.duration);
    }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }
  }
}
