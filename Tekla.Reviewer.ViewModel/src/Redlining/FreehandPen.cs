/*
 * A pen-only drawing tool: each pen press picks a plane through the touched model geometry, starts
 * a modal freehand marker on that plane, and when the marker uninstalls its segments are stored as
 * a redline with a copy of the camera and the marker's color. A stroke started within the delay
 * after the last one ends reuses the same plane, and any camera change discards it.
 */
namespace Tekla.Reviewer.ViewModel.Redlining
{
  using System;
  using System.ComponentModel.Composition;
  using System.Drawing;
  using System.Linq;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D;
  using Tekla.Common.Geometry;
  using Tekla.Reviewer.Primitives;

  [Export(typeof(IBehavior))]
  public class FreehandPen : Behavior
  {
    /// <summary>
    /// Threshold on the absolute dot product of view ray and surface normal; at or below it the
    /// surface is nearly edge-on to the view.
    /// </summary>
    private const double Parallelity = 0.1;
    /// <summary>
    /// DateTime ticks are 100 ns, so this is one second.
    /// </summary>
    private const int DelayBetweenStrokes = 10000000;
    private ModalFreehandMarker behavior;
    private Plane3? drawingPlane;
    private long finishTime;

    [Import(typeof(IRedlineMarkups))]
    public IRedlineMarkups RedlineMarkups { private get; set; }

    public override Response ToolDown(IWorkspace workspace, TouchPoint point)
    {
      if (point.Type != ContactType.Pen)
      {
        return Response.Continue();
      }

      var viewPoint = point.Position.AsVector2(workspace.Manipulator.Visual);
      var geometryPoint = workspace.Manipulator.PickGeometry(viewPoint);
      var ray = workspace.Manipulator.ViewToWorld(viewPoint);

      // A press more than one second after the last stroke ended, with no marker active, drops the
      // old plane so a new one is picked.
      if (DateTime.UtcNow.Ticks - this.finishTime > DelayBetweenStrokes && this.behavior == null)
      {
        // plane is exist after mouse up and press mouse down as rapidly as possible
        this.drawingPlane = null;
      }

      if (!this.drawingPlane.HasValue && geometryPoint != null)
      {
        var pickPoint = workspace.Manipulator.WorldToView(geometryPoint.Point);
        // A picked point landing more than 30 view units from the pointer gives a plane facing the
        // viewer. Otherwise the surface normal is used, unless the view grazes the surface (say
        // |dot| 0.05), which also falls back to facing the viewer.
        if ((viewPoint - pickPoint).Length > 30)
        {
          this.drawingPlane = new Plane3(ray.Direction, geometryPoint.Point);
        }
        else if (geometryPoint.Normal.HasValue && Math.Abs(ray.Direction.Dot(geometryPoint.Normal.Value)) > Parallelity)
        {
          this.drawingPlane = new Plane3(geometryPoint.Normal.Value, geometryPoint.Point);
        }
        else
        {
          this.drawingPlane = new Plane3(ray.Direction, geometryPoint.Point);
        }
      }

      if (this.drawingPlane.HasValue)
      {
        var startPoint = workspace.Manipulator.ViewToWorld(viewPoint).IntersectionWith(this.drawingPlane.Value);
        // With no intersection the press passes on and nothing is drawn.
        if (startPoint.HasValue)
        {
          this.behavior = new ModalFreehandMarker(this.drawingPlane.Value, viewPoint, startPoint.Value, workspace.Manipulator.GetSwitch<Color>(CommonSwitches.PenColor), point.Identifier);
          this.behavior.Uninstalled += this.BehaviorUninstalled;
          return Response.Call(this.behavior);
        }
      }

      return Response.Continue();
    }

    private void BehaviorUninstalled(object sender, WorkspaceEventArgs eventArgs)
    {
      // An empty stroke adds no redline, but finishTime is still set, opening the plane-reuse
      // window.
      if (this.behavior.Segments.Any())
      {
        this.RedlineMarkups.Add(new Redline
        {
            Camera = new Camera(eventArgs.Workspace.Camera),
            Marks = this.behavior.Segments.ToArray(),
            Color = this.behavior.Color,
        });
      }

      this.behavior = null;
      this.finishTime = DateTime.UtcNow.Ticks;
    }

    protected override void OnInstalled(IWorkspace workspace)
    {
      workspace.Changed += this.CameraChanged;
    }

    protected override void OnUninstalled(IWorkspace workspace)
    {
      workspace.Changed -= this.CameraChanged;
    }

    private void CameraChanged(object sender, EventArgs e)
    {
      if (e is CameraChangedEventArgs)
      {
        this.drawingPlane = null;
      }
    }
  }
}
