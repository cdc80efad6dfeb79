/*
 * Changes the selection of reference objects, markups, clip planes and grids from clicks and taps.
 * Modifier keys choose whether to replace, add, toggle or remove, and the cursor is set to match.
 * A left release selects what is under the mouse unless it lands exactly where the last double
 * click, or the last release not handled as a selection, happened. A touch counts as a tap when
 * lifted within 1000 ms and 10 units of where it went down. Nothing is selected while the picker
 * is active.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Input;
  using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;

  /// <summary>
  /// Represents a behavior class for selecting reference objects or markup in workspace.
  /// You can select one object at a time, add to selection or toggle selection by
  /// using keyboard modifiers.
  /// </summary>
  public class Select : Behavior
  {
    /// <summary>
    /// Touch-down data keyed by touch identifier; a new down with the same identifier overwrites
    /// the entry. An entry is removed only after a successful tap.
    /// </summary>
    private readonly Dictionary<int, TouchEventData> touchPoints = new Dictionary<int, TouchEventData>();
    /// <summary>
    /// A left release at exactly this position is not treated as a click, so the release that ends
    /// a double click does not select again.
    /// </summary>
    private Vector2 lastClickedPostition;

    public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      this.UpdateMouseCursor(workspace, modifierKeys);

      return Response.Continue();
    }

    public override Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      this.UpdateMouseCursor(workspace, modifierKeys);

      return Response.Continue();
    }

    public override Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      this.lastClickedPostition = position;
      return Response.Continue();
    }

    public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      // Example: a double click at (100,200) stores that point, and a left release at (100,200)
      // skips selection, stores it again and continues.
      if (button == MouseButtons.Left && !this.lastClickedPostition.Equals(position))
      {
        // Selection needs every button released and no picker running. The release is still
        // consumed by the Break below even when nothing is selected.
        if (!workspace.Picker.IsPicking && mouseButtons == MouseButtons.None)
        {
          var pick = workspace.Manipulator.ObjectUnderMouse;
          UpdateSelection(workspace, modifierKeys, pick);
        }

        return Response.Break();
      }

      this.lastClickedPostition = position;

      return Response.Continue();
    }

    public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
    {
      this.touchPoints[touchPoint.Identifier] = new TouchEventData(touchPoint, Environment.TickCount);

      return Response.Continue();
    }

    public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
    {
      TouchEventData point;

      if (!workspace.Picker.IsPicking && this.touchPoints.TryGetValue(touchPoint.Identifier, out point))
      {
        // TickCount is in milliseconds; unchecked int subtraction still gives the elapsed time
        // when the counter wraps.
        var timeDiff = Environment.TickCount - point.Timestamp;

        if (timeDiff < 1000)
        {
          // Example: a touch going down at (50,50) and lifting at (56,58) moved exactly 10, so it
          // counts as a tap.
          if ((point.TouchPoint.Position - touchPoint.Position).Length <= 10)
          {
            this.touchPoints.Remove(touchPoint.Identifier);

            var pick = workspace.Manipulator.GetObjectUnderTouch(touchPoint.Identifier);
            // Touch carries no modifier state, so the keyboard's current modifiers are read.
            UpdateSelection(workspace, Keyboard.Modifiers, pick);

            return Response.Break();
          }
        }
      }

      return Response.Continue();
    }

    /// <summary>
    /// One pick may match several kinds and updates each of them. With no modifiers, every kind is
    /// either replaced by the pick or cleared, so clicking empty space clears all four selections.
    /// Shift adds, Control toggles and Control+Shift removes.
    /// </summary>
    private static void UpdateSelection(IWorkspace workspace, ModifierKeys modifierKeys, object pick)
    {
      var the3DObject = pick as ReferenceObject;
      var markup = pick as IMarkup;
      var clipPlane = pick as IClipPlane;
      var grid = pick as IGrid;

      // Rebar geometry counts as a pick of its reference object.
      if (the3DObject == null && pick is RebarGeometry)
      {
        the3DObject = ((RebarGeometry)pick).ReferenceObject;
      }

      // Modifiers must match exactly; any other combination, such as Alt+Shift, leaves the
      // selection unchanged.
      if (modifierKeys == ModifierKeys.None)
      {
        if (the3DObject != null)
        {
          workspace.Objects.ReplaceSelected(the3DObject);
        }
        else
        {
          workspace.Objects.UnselectAll();
        }

        if (markup != null)
        {
          workspace.Markups.ReplaceSelected(markup);
        }
        else
        {
          workspace.Markups.UnselectAll();
        }

        if (clipPlane != null)
        {
          workspace.ClipPlanes.ReplaceSelected(clipPlane);
        }
        else
        {
          workspace.ClipPlanes.UnselectAll();
        }

        if (grid != null)
        {
          workspace.Grids.ReplaceSelected(grid);
        }
        else
        {
          workspace.Grids.UnselectAll();
        }
      }
      else if (modifierKeys == ModifierKeys.Shift)
      {
        if (the3DObject != null)
        {
          workspace.Objects.Select(the3DObject);
        }

        if (markup != null)
        {
          workspace.Markups.Select(markup);
        }

        if (clipPlane != null)
        {
          workspace.ClipPlanes.Select(clipPlane);
        }

        if (grid != null)
        {
          workspace.Grids.Select(grid);
        }
      }
      else if (modifierKeys == ModifierKeys.Control)
      {
        if (the3DObject != null)
        {
          workspace.Objects.ToggleSelected(the3DObject);
        }

        if (markup != null)
        {
          workspace.Markups.ToggleSelected(markup);
        }

        if (clipPlane != null)
        {
          workspace.ClipPlanes.ToggleSelected(clipPlane);
        }

        if (grid != null)
        {
          workspace.Grids.ToggleSelected(grid);
        }
      }
      else if (modifierKeys == (ModifierKeys.Control | ModifierKeys.Shift))
      {
        if (the3DObject != null)
        {
          workspace.Objects.Unselect(the3DObject);
        }

        if (markup != null)
        {
          workspace.Markups.Unselect(markup);
        }

        if (clipPlane != null)
        {
          workspace.ClipPlanes.Unselect(clipPlane);
        }

        if (grid != null)
        {
          workspace.Grids.Unselect(grid);
        }
      }
    }

    private void UpdateMouseCursor(IWorkspace workspace, ModifierKeys modifierKeys)
    {
      // While picking, no cursor is offered, so in a BehaviorList the cursor comes from a later
      // member.
      if (workspace.Picker.IsPicking)
      {
        this.MouseCursor = null;
        return;
      }

      // Combinations not listed leave the previous cursor in place.
      switch (modifierKeys)
      {
        case ModifierKeys.None:
          this.MouseCursor = null;
          break;
        case ModifierKeys.Shift:
          this.MouseCursor = MouseCursors.AddCrosshairCursor;
          break;
        case ModifierKeys.Control:
          this.MouseCursor = MouseCursors.ExclusiveOrCrosshairCursor;
          break;
        case ModifierKeys.Control | ModifierKeys.Shift:
          this.MouseCursor = MouseCursors.SubtractCrosshairCursor;
          break;
      }
    }

    /// <summary>
    /// Holds the touch-down point and its tick time, which a later lift compares against.
    /// </summary>
    private class TouchEventData
    {
      public TouchEventData(TouchPoint touchPoint, int timestamp)
      {
        this.TouchPoint = touchPoint;
        this.Timestamp = timestamp;
      }

      public TouchPoint TouchPoint { get; private set; }

      public int Timestamp { get; private set; }
    }
  }
}
