/*
 * Moves the workspace camera along a path supplied as a function that maps a progress ratio from 0
 * to 1 to a camera. AnimateCamera starts the timing. OnRendering, which callers must keep invoking
 * while rendering, applies the camera for the elapsed fraction until the duration passes, then
 * applies the final camera and stops.
 */
using System.Diagnostics;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using System;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  public class CameraAnimation
  {
    private IWorkspace workspace;

    private readonly Stopwatch cameraAnimation = new Stopwatch();
    private double cameraAnimationDuration = 1.0;

    private readonly Func<double, Camera> _getCamera;

    public CameraAnimation(IWorkspace workspace, Func<double, Camera> getCamera)
    {
      this.workspace = workspace;

      this._getCamera = getCamera;
    }

    public void AnimateCamera(Vector2 target, TimeSpan duration)
    {
      /* Reset the running timer. */
      if (this.cameraAnimation.IsRunning) this.cameraAnimation.Reset();

      /* If duration is near zero, the camera is changed instantly instead of animated. */
      if (duration.TotalMilliseconds < 50)
      {
        // Durations under 50 ms apply getCamera(1) at once and leave the stopwatch stopped.
        this.workspace.SuppressChanges(() => { this.workspace.Camera.CopyFrom(_getCamera(1)); });
        return;
      }

      /* Initiate new animation. */
      this.cameraAnimationDuration = duration.TotalSeconds;
      this.cameraAnimation.Restart(); OnRendering();
    }

    public void OnRendering()
    {
      /* Animate camera while workspace is rendering. */
      if (this.cameraAnimation.IsRunning)
      {
        var elapsed = this.cameraAnimation.Elapsed.TotalSeconds;
        if (elapsed < this.cameraAnimationDuration)
        {
          // For a 0.25 s duration with 0.1 s elapsed, the ratio is 0.4.
          var ratio = Math.Min(elapsed / this.cameraAnimationDuration, 1.0);
          this.workspace.SuppressChanges(() => { this.workspace.Camera.CopyFrom(_getCamera(ratio)); });
        }
        else
        {
          // Resetting stops the stopwatch, so later calls do nothing until the next AnimateCamera.
          this.cameraAnimation.Reset();
          this.workspace.SuppressChanges(() => { this.workspace.Camera.CopyFrom(_getCamera(1)); });
        }
      }
    }
  }
}
