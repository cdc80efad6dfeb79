/*
 * Pans the camera sideways and vertically in steps driven by joystick input. Initialize snapshots
 * the camera and sets the step scale; each Action shifts that snapshot and animates to it over 200
 * ms.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Pans the camera by incremental.
  /// </summary>
  [Export(typeof(IncrementalPan))]
  public class IncrementalPan: IJoystickAction
  {
    private readonly TimeSpan duration = TimeSpan.FromMilliseconds(200);
    private double scale = 1000;

    private Camera camera;

    public void Initialize(GeometryPoint geometry = null)
    {
      this.camera = new Camera(this.Workspace.Camera);

      if (this.camera.ProjectionType == ProjectionType.Orthographic)
        this.scale = this.camera.ViewScale * 700;
      else
      {
        var k = 1.0;
        if (geometry == null)
        {
          // no geometry is given, let's use point in the middle of the screen
          geometry = this.Workspace.Manipulator.GeometryOnMiddlePoint;
          if (geometry != null)
            k = (geometry.Point - this.camera.Location).Length / 30000;
        }

        var size = 70000000 * k;
        var screenSize = this.Workspace.Manipulator.ViewSize;
        // For example, a 60° view angle with k of 1 on a 1000×800 view gives tan 30° ≈ 0.577 ×
        // 70,000,000 / 500 ≈ 80,800.
        this.scale = Math.Tan(this.camera.ViewAngle.ToRadians() / 2) * size / (Math.Max(screenSize.X, screenSize.Y) / 2);
      }
    }

    public void Action(Vector2 direction)
    {
      if (this.camera != null)
        this.camera.Location -= this.camera.Up * (direction.Y) * this.scale - this.camera.Right * (direction.X) * this.scale;

      this.Workspace.Manipulator.AnimateCamera(this.camera, this.duration);
    }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }
  }
}
