/*
 * Zooms the camera in steps from joystick input, then animates over 200 ms. It changes ViewScale
 * in orthographic projection and moves the camera in perspective. Initialize must first supply the
 * camera snapshot and the target geometry.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  /// <summary>
  /// Implementation of incremental zoom.
  /// </summary>
  [Export(typeof(IncrementalZoom))]
  public class IncrementalZoom: IJoystickAction
  {
    private readonly TimeSpan duration = TimeSpan.FromMilliseconds(200);
    private DateTime lastZoomTime = DateTime.Now;
    private GeometryPoint geometry = null;
    private Camera camera;

    public void Initialize(GeometryPoint geometry = null)
    {
      this.geometry = geometry ?? this.Workspace.Manipulator.GeometryOnMiddlePoint;
      this.camera = new Camera(this.Workspace.Camera);
    }

    public void Action(Vector2 direction)
    {
      if (this.camera == null) return;

      // Calls within 100 ms of the last accepted one are dropped.
      if ((DateTime.Now - this.lastZoomTime).TotalMilliseconds < 100) return;
      this.lastZoomTime = DateTime.Now;

      if (this.camera.ProjectionType == ProjectionType.Orthographic)
      {
        // A Y of zero takes the 1.1 factor, and the scale never drops below 0.01.
        var factor = direction.Y < 0 ? 0.9 : 1.1;
        var zoomed = Math.Max(0.01, this.camera.ViewScale * factor);
        if (this.camera.ViewScale != zoomed)
        {
          this.camera.ViewScale = zoomed;
          this.camera.Location += (this.Workspace.Manipulator.ViewToWorld(this.Workspace.Manipulator.ViewSize / 2).Origin - this.camera.Location) * (Math.Sign(direction.Y) * 0.1);
        }
      }
      else
      {
        var direc = this.camera.Direction * 1.2;
        if (this.geometry != null)
          direc = (this.geometry.Point - this.camera.Location) * 3;

        this.camera.Location -= direc * direction.Y;
      }

      this.Workspace.Manipulator.AnimateCamera(this.camera, this.duration);
    }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { get; set; }
  }
}
