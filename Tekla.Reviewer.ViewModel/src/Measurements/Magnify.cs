/*
 * Shows a magnifier popup that follows one finger while the workspace picker is picking. On
 * touch-down during picking, Magnify returns a call carrying a ModalMagnify tied to that touch.
 * The modal behavior lowers the manipulator's priority and moves a 50×50 placement rectangle with
 * the followed touch. On each animation frame it renders a zoomed camera, aimed along the ray
 * under the touch, into the popup. It ends when that touch lifts or Escape is pressed, and
 * uninstalling restores the priority and closes the popup.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.WPF.Controls;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.Reviewer.ViewModel.Measurements
{
  public class Magnify: Behavior
  {
    /// <summary>
    /// The cursor over the workspace while measuring, set by the measure tool.
    /// </summary>
    public new MouseCursor MouseCursor
    {
      get { return base.MouseCursor; }
      set { base.MouseCursor = value; }
    }

    public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
    {
      // Outside picking, the touch is not magnified and a break response is returned.
      if (workspace.Picker.IsPicking) return Response.Call(new ModalMagnify(workspace, touchPoint));

      return Response.Break();
    }

    class ModalMagnify: ModalBehavior
    {
      private Point position;
      private readonly int followedTouch;
      private readonly MagnifierGlass popup;

      public ModalMagnify(IWorkspace workspace, TouchPoint touchPoint)
      {
        // Only touch events with this identifier move or end the magnifier, so other fingers are
        // ignored.
        this.followedTouch = touchPoint.Identifier;
        this.position = touchPoint.Position;

        // Set back to true in OnUninstalled.
        workspace.Manipulator.IsHighPriority = false;

        this.popup = new MagnifierGlass
        {
          Placement = PlacementMode.Custom,
          PlacementTarget = workspace.Manipulator.Visual,
          PlacementRectangle = new Rect(this.position, TouchSize),
          CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
          {
            var popupRight  = new CustomPopupPlacement(new Point(-(popupSize.Width + targetSize.Width / 2), -(popupSize.Height + targetSize.Height / 2)), PopupPrimaryAxis.None);
            var popupLeft   = new CustomPopupPlacement(new Point(-(popupSize.Width + targetSize.Width / 2), +targetSize.Height / 2), PopupPrimaryAxis.None);
            var popupTop    = new CustomPopupPlacement(new Point(+targetSize.Width / 2, -(popupSize.Height + targetSize.Height / 2)), PopupPrimaryAxis.None);
            var popupBottom = new CustomPopupPlacement(new Point(+targetSize.Width / 2, -(popupSize.Height + targetSize.Height / 2)), PopupPrimaryAxis.None);
            return new[] { popupRight, popupLeft, popupTop, popupBottom };
          }
        };
        // Requests a frame so that Animate renders the first magnified image; the popup opens only
        // then.
        workspace.Manipulator.Animate();
      }

      public override Response Animate(IWorkspace workspace)
      {
        // Converts the stored WPF point to a Vector2 in the manipulator visual's coordinates
        // before rendering.
        UpdateMagnifierGlass(workspace, this.position.AsVector2(workspace.Manipulator.Visual));

        return base.Animate(workspace);
      }

      public override Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
      {
        // Every key redraws the glass, and only Escape ends the modal behavior.
        workspace.Manipulator.Animate();

        if (key == Key.Escape) return Response.Return();

        return Response.Break();
      }

      public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
      {
        // Get the last touch point
        TouchPoint followedTouchPoint = touchPoints.LastOrDefault(p => this.followedTouch == p.Identifier);

        if (this.popup != null && followedTouchPoint != null)
        {
          this.position = followedTouchPoint.Position;
          this.popup.PlacementRectangle = new Rect(this.position, TouchSize);
          workspace.Manipulator.Animate();
        }

        return Response.Break();
      }

      public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
      {
        // Lifting any other finger leaves the magnifier open.
        if (this.followedTouch != touchPoint.Identifier) return Response.Break();

        return Response.Return();
      }

      protected override void OnUninstalled(IWorkspace workspace)
      {
        workspace.Manipulator.IsHighPriority = true;
        if (this.popup != null)
          this.popup.IsOpen = false;
      }

      private void UpdateMagnifierGlass(IWorkspace workspace, Vector2 position)
      {
        if (this.popup != null)
        {
          // Create a camera that would position near pointing location
          var ray = workspace.Manipulator.ViewToWorld(position);
          // Copies the live camera, then looks from the ray origin along the ray. Dividing
          // ViewScale by ZoomFactor 4 turns a scale of 100 into 25, and ViewAngle is fixed at
          // ZoomAngle.
          var camera = new Camera(workspace.Camera)
          {
            Location = ray.Origin,
            Direction = ray.Direction,
            ViewScale = workspace.Camera.ViewScale / ZoomFactor,
            ViewAngle = ZoomAngle
          };

          // Fix camera up
          if (workspace.Camera.ProjectionType == ProjectionType.Perspective)
          {
            // In perspective, the up vector is rebuilt perpendicular to the ray and leaning toward
            // world Z, so the magnified image stays upright.
            var right = ray.Direction.UnitCross(Tekla.Common.Geometry.UnitVector3.UnitZ);
            camera.Up = right.UnitCross(ray.Direction);
          }

          // Renders at the popup's size truncated to whole numbers; the bitmap is disposed once
          // the popup has been updated.
          using (var renderTargetBitmap = workspace.RenderToBitmap(new System.Drawing.Size((int)popup.Width, (int)popup.Height), camera))
            {
              popup.Update(renderTargetBitmap);
            popup.IsOpen = true;
          }
        }
      }

      private const double ZoomFactor = 4.0;
      private const double ZoomAngle = 4.0;

      private static readonly System.Windows.Size TouchSize = new System.Windows.Size(50, 50);
    }
  }
}
