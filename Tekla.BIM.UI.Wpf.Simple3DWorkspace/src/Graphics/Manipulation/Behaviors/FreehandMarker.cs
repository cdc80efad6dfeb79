/*
 * Lets the user draw freehand strokes on a plane in the 3D view. While no drawing plane is chosen,
 * mouse moves record the geometry under the pointer, and Animate draws a plane symbol there as a
 * preview. A left press or a touch chooses the plane, from a clip plane under the pointer or else
 * from picked geometry. It then shades the part of the view the plane cannot reach and hands input
 * to a new ModalFreehandMarker through Response.Call. When that modal behavior is uninstalled,
 * StrokeCompleted fires if segments were drawn, and a camera change drops the chosen plane.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Input;
  using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;

  public class FreehandMarker : Behavior
  {
    /// <summary>
    /// Limit on the absolute dot product of the view ray and the surface normal. At 0.1 or below,
    /// the surface is seen almost edge-on, so a plane facing the viewer is used instead of the
    /// surface plane.
    /// </summary>
    private const double Parallelity = 0.1;
    private EventHandler strokeCompleted;
    /// <summary>
    /// Null until a plane is chosen. Once set, it stays in force for later presses until a clip
    /// plane replaces it or the camera changes.
    /// </summary>
    private Plane3? drawingPlane;
    /// <summary>
    /// Modal behavior for the latest stroke, replaced each time a stroke starts.
    /// </summary>
    private ModalFreehandMarker behavior;
    /// <summary>
    /// Annotation pen created on install and removed on uninstall; both the preview symbol and the
    /// undrawable-area shading are drawn into it between Begin and End.
    /// </summary>
    private IWorkspaceGraphicsPen planeGraphics;
    /// <summary>
    /// Geometry under the pointer for the preview symbol; set to null once a plane is chosen, so no
    /// symbol is drawn.
    /// </summary>
    private GeometryPoint geometry;

    public FreehandMarker()
    {
      this.Color = Color.Red;
    }

    public FreehandMarker(Color color)
    {
      this.Color = color;
    }

    /// <summary>
    /// Empty until a stroke has started; afterwards it gives the latest modal marker's segments.
    /// </summary>
    public IEnumerable<Segment3> StrokeSegments
    {
      get
      {
        if (this.behavior != null)
        {
          return this.behavior.Segments;
        }
        else
        {
          return Enumerable.Empty<Segment3>();
        }
      }
    }

    public Color Color { get; private set; }

    /// <summary>
    /// Always continues, so behaviors later in a list still receive the movement.
    /// </summary>
    public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      this.InputPointMoved(workspace, position);

      return Response.Continue();
    }

    public override Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      // Only the left button starts a stroke; other buttons pass on.
      if (button == MouseButtons.Left)
      {
        return this.StartModalFreehandMarker(workspace, position);
      }

      return Response.Continue();
    }

    public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
    {
      // Converts the touch into view coordinates and passes its identifier so the modal marker can
      // follow that finger.
      var position = touchPoint.Position.AsVector2(workspace.Manipulator.Visual);

      return this.StartModalFreehandMarker(workspace, position, touchPoint.Identifier);
    }

    public event EventHandler StrokeCompleted
    {
      add { this.strokeCompleted += value; }
      remove { this.strokeCompleted -= value; }
    }

    protected override void OnInstalled(IWorkspace workspace)
    {
      this.planeGraphics = workspace.Graphics.Add(PresentationStyles.Annotation);
      // Listens to workspace changes so that a camera move drops the chosen plane.
      workspace.Changed += this.CameraChanged;
    }

    protected override void OnUninstalled(IWorkspace workspace)
    {
      // A stroke still in progress has its modal behavior removed as well.
      if (this.behavior != null)
      {
        workspace.Behaviors.Remove(this.behavior);
      }

      workspace.Graphics.Remove(this.planeGraphics);
      workspace.Changed -= this.CameraChanged;
    }

    protected void InputPointMoved(IWorkspace workspace, Vector2 position)
    {
      // The pointer is only tracked while no plane is chosen, and Animate is requested so the
      // preview symbol is redrawn.
      if (!this.drawingPlane.HasValue)
      {
        this.geometry = workspace.Manipulator.GeometryUnderMouse;
        workspace.Manipulator.Animate();
      }
      else
      {
        this.geometry = null;
      }

      this.MouseCursor = MouseCursors.RedlineCursor;
    }

    /// <summary>
    /// With no geometry, or geometry without a normal, nothing is drawn between Begin and End.
    /// </summary>
    public override Response Animate(IWorkspace workspace)
    {
      this.planeGraphics.Begin();

      if (this.geometry != null && this.geometry.Normal != null)
      {
        this.planeGraphics.DrawPlaneSymbol(workspace.Camera, this.geometry.Point, this.geometry.Normal.Value, 20, workspace.Manipulator.ViewSize);
      }

      this.planeGraphics.End();

      return Response.Continue();
    }

    /// <summary>
    /// A touchId of -1 marks a mouse start.
    /// </summary>
    protected Response StartModalFreehandMarker(IWorkspace workspace, Vector2 position, int touchId = -1)
    {
      var geometry = workspace.Manipulator.PickGeometry(position);
      var sectionPlane = workspace.Manipulator.PickClipPlane(position);
      var rayUnderMouse = workspace.Manipulator.ViewToWorld(position);

      // A clip plane takes precedence and replaces any earlier plane. The plane shares the clip
      // plane's direction but passes through a point one direction vector behind its location.
      if (sectionPlane != null)
      {
        this.drawingPlane = new Plane3(sectionPlane.Direction, sectionPlane.Location - sectionPlane.Direction);
      }

      // Picked geometry is used only when no plane is set yet.
      if (!this.drawingPlane.HasValue && geometry != null)
      {
        var drawingPlanePoint = workspace.Manipulator.WorldToView(geometry.Point);

        // Example: if the picked point projects 40 px from the pointer, the plane faces the viewer
        // through that point. Within 30 px, the surface's own plane is used if its normal is not
        // nearly edge-on; otherwise the plane faces the viewer.
        if ((position - drawingPlanePoint).Length > 30)
        {
          this.drawingPlane = new Plane3(rayUnderMouse.Direction, geometry.Point);
        }
        else if (geometry.Normal != null && Math.Abs(rayUnderMouse.Direction.Dot(geometry.Normal.Value)) > Parallelity)
        {
          this.drawingPlane = new Plane3(geometry.Normal.Value, geometry.Point);
        }
        else
        {
          this.drawingPlane = new Plane3(rayUnderMouse.Direction, geometry.Point);
        }
      }

      if (this.drawingPlane.HasValue)
      {
        // If the ray is parallel to the plane there is no intersection, so no stroke starts and
        // the event continues.
        var intersectionPoint = workspace.Manipulator.ViewToWorld(position).IntersectionWith(this.drawingPlane.Value);

        if (intersectionPoint.HasValue)
        {
          this.DrawUndrawableArea(workspace, intersectionPoint);

          this.behavior = new ModalFreehandMarker(this.drawingPlane.Value, position, intersectionPoint.Value, this.Color, touchId);
          this.behavior.Uninstalled += this.BehaviorUninstalled;

          // Call passes later input to the modal marker until it returns.
          return Response.Call(this.behavior);
        }
      }

      return Response.Continue();
    }

    /// <summary>
    /// A press that draws nothing leaves no segments, so no completion is reported.
    /// </summary>
    private void BehaviorUninstalled(object sender, WorkspaceEventArgs eventArgs)
    {
      if (this.behavior.Segments.Any())
      {
        this.strokeCompleted.Raise(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Intersects the drawing plane with a plane that faces the camera 10,000,000 units ahead. That
    /// line, projected to the screen, is hatched with 10-unit spacing on the side facing away from
    /// the start point, and the hatching is labelled.
    /// </summary>
    protected void DrawUndrawableArea(IWorkspace workspace, Vector3? pointOnPlane)
    {
      this.planeGraphics.Begin();

      var zeroPlane = new Plane3(workspace.Camera.Direction, workspace.Camera.Location + workspace.Camera.Direction * 10000000);
      var intersectionLine = this.drawingPlane.Value.IntersectionWith(zeroPlane);

      if (intersectionLine.HasValue)
      {
        var viewSize = workspace.Manipulator.ViewSize;
        var origin = intersectionLine.Value.Origin;
        var endPoint = origin + (intersectionLine.Value.Direction * 1000);
        var p1 = workspace.Manipulator.WorldToView(origin);
        var p2 = workspace.Manipulator.WorldToView(endPoint);
        var guide = workspace.Manipulator.WorldToView(pointOnPlane.Value);

        // Mirrors Y within the view height. For example, with a height of 600, a y of 100 becomes
        // 500.
        p1.Y = viewSize.Y - p1.Y;
        p2.Y = viewSize.Y - p2.Y;
        guide.Y = viewSize.Y - guide.Y;

        // Drawn only when the projected line origin lies inside the view.
        if (p1.X > 0 && p1.X <= viewSize.X && p1.Y > 0 && p1.Y <= viewSize.Y)
        {
          var segments = new List<Segment2>();
          var direction = (p1 - p2).GetNormalized();
          // Length is twice the segment's Extent. For an 800×600 view, viewSize.Length is 1000 and
          // Extent is 500, so length is 1000 and t from 0 to 1000 gives 101 hatch lines, each 1000
          // long.
          Segment2 center = new Segment2(p1, direction, viewSize.Length / 2);
          segments.Add(center);
          double length = center.Extent * 2;

          var perpendicular = center.Direction.Perpendicular();

          // Flips the hatch direction so it points from the start point's side toward the line,
          // away from the drawable side.
          if (perpendicular.Dot((p1 - guide).GetNormalized()) < 0)
          {
            perpendicular = perpendicular.Inverted();
          }

          for (double t = 0; t <= length; t += 10)
          {
            var origin1 = (center.NegativeEnd + (center.Direction * t));

            segments.Add(new Segment2(origin1, origin1 + (perpendicular * length)));
          }

          string text = "Not drawable area";
          // 17 characters × 3.5 gives a 59.5 offset, applied both along the hatch direction and
          // along X to place the label.
          double offset = text.Length * 3.5;
          var offsetLine = perpendicular * offset;
          var offsetWidth = Vector2.UnitX * offset;

          var v = workspace.Manipulator.ViewToWorld(new Vector2(0, viewSize.Y)).GetPointAt(10);

          this.planeGraphics.DrawLines(v, segments);
          this.planeGraphics.DrawText(text, v, center.Origin + offsetLine + offsetWidth);
        }
      }

      this.planeGraphics.End();
    }

    /// <summary>
    /// Other workspace changes are ignored. Clearing the plane makes the next press pick a new one,
    /// and the empty Begin/End pair leaves the pen with nothing drawn.
    /// </summary>
    private void CameraChanged(object sender, EventArgs e)
    {
      if (e is CameraChangedEventArgs)
      {
        this.drawingPlane = null;
        this.planeGraphics.Begin();
        this.planeGraphics.End();
      }
    }
  }
}
