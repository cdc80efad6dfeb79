/*
 * Combines an ordered set of behaviors so the whole set can be used as one behavior. Every input
 * event, animation step, timeout and switch change goes to the members in list order until one
 * returns a response that is not continue; that response goes back to the caller. If every member
 * continues, the list itself continues. Install and Uninstall reach every member first and then
 * raise the list's own event. The mouse cursor comes from the first member that offers one, so a
 * member's position decides both who sees events first and whose cursor wins.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Input;
  using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;
  using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D;
  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;

  /// <summary>Aggregates several behaviors allowing this list to be treated as behavior</summary>
  /// <remarks>
  /// Behaviors later in this list do not receive any events popped from an earlier behavior.
  /// E.g. behaviors use this technique to pass down events they are not interested in to the rest of the list.
  /// </remarks>
  public class BehaviorList : List<IBehavior>, IBehavior
  {
    /// <summary>
    /// Starts empty; members are added through the inherited List&lt;T&gt; methods or a collection
    /// initializer, as Standard does.
    /// </summary>
    public BehaviorList()
    {
    }

    /// <summary>
    /// The given order is kept and becomes the dispatch priority.
    /// </summary>
    public BehaviorList(params IBehavior[] behaviors)
      : base(behaviors)
    {
    }

    public BehaviorList(IEnumerable<IBehavior> behaviors)
      : base(behaviors)
    {
    }

    /// <summary>
    /// Every member is installed in list order whatever its responses, and Installed is raised only
    /// after all of them.
    /// </summary>
    public void Install(IWorkspace workspace)
    {
      ForEach(behavior => behavior.Install(workspace));
      this.Installed.Raise(this, new WorkspaceEventArgs(workspace));
    }

    /// <summary>
    /// Members are uninstalled in the same order they were installed, not in reverse.
    /// </summary>
    public void Uninstall(IWorkspace workspace)
    {
      ForEach(behavior => behavior.Uninstall(workspace));
      this.Uninstalled.Raise(this, new WorkspaceEventArgs(workspace));
    }

    /// <summary>
    /// Animation goes through Invoke as well, so a member that does not continue stops later
    /// members from animating.
    /// </summary>
    public Response Animate(IWorkspace workspace)
    {
      return Invoke(behavior => behavior.Animate(workspace));
    }

    public Response Timeout(IWorkspace workspace, object target)
    {
      return Invoke(behavior => behavior.Timeout(workspace, target));
    }

    public Response SwitchSet(IWorkspace workspace, object key, object value)
    {
      return Invoke(behavior => behavior.SwitchSet(workspace, key, value));
    }

    public Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
    {
      return Invoke(behavior => behavior.KeyDown(workspace, key, modifierKeys));
    }

    public Response KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
    {
      return Invoke(behavior => behavior.KeyUp(workspace, key, modifierKeys));
    }

    public Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behaviour => behaviour.MouseMoved(workspace, position, mouseButtons, modifierKeys));
    }

    public Response MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behaviour => behaviour.MouseHover(workspace, position, mouseButtons, modifierKeys));
    }

    public Response MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behaviour => behaviour.MouseLeave(workspace, position, mouseButtons, modifierKeys));
    }

    public Response MouseButtonDown(
      IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behavior => behavior.MouseButtonDown(workspace, position, button, mouseButtons, modifierKeys));
    }

    public Response MouseButtonUp(
      IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behavior => behavior.MouseButtonUp(workspace, position, button, mouseButtons, modifierKeys));
    }

    public Response MouseButtonDoubleClicked(
      IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behavior => behavior.MouseButtonDoubleClicked(workspace, position, button, mouseButtons, modifierKeys));
    }

    public Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      return Invoke(behaviour => behaviour.MouseModifierKeysChanged(workspace, position, mouseButtons, modifierKeys));
    }

    public Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
    {
      return Invoke(behaviour => behaviour.MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta));
    }

    public Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
    {
      return Invoke(behaviour => behaviour.TouchDown(workspace, touchPoint));
    }

    public Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
    {
      return Invoke(behaviour => behaviour.TouchMove(workspace, touchPoints));
    }

    public Response TouchUp(IWorkspace workspace, TouchPoint touchPoints)
    {
      return Invoke(behaviour => behaviour.TouchUp(workspace, touchPoints));
    }

    public Response ToolDown(IWorkspace workspace, TouchPoint point)
    {
      return Invoke(behaviour => behaviour.ToolDown(workspace, point));
    }

    public Response ToolMove(IWorkspace workspace, IList<TouchPoint> points)
    {
      return Invoke(behaviour => behaviour.ToolMove(workspace, points));
    }

    public Response ToolUp(IWorkspace workspace, TouchPoint point)
    {
      return Invoke(behaviour => behaviour.ToolUp(workspace, point));
    }

    public event EventHandler<WorkspaceEventArgs> Installed;
    public event EventHandler<WorkspaceEventArgs> Uninstalled;

    /// <summary>
    /// Shared dispatch for all event methods. Example: for [A, B, C], if A continues and B breaks,
    /// B's break is returned and C is never called. An empty list returns Continue.
    /// </summary>
    private Response Invoke(Func<IBehavior, Response> processInput)
    {
      for (int i = 0; i < Count; i++)
      {
        var response = processInput(this[i]);
        // Any response whose IsContinue is false ends dispatch, including Break, Call and Return.
        if (!response.IsContinue)
        {
          return response;
        }
      }

      return Response.Continue();
    }

    /// <summary>
    /// The query is deferred, so each get re-reads every member's cursor in list order and stops at
    /// the first non-null one. It is null when no member sets a cursor.
    /// </summary>
    public MouseCursor MouseCursor
    {
      get
      {
        var activeCursors = from behavior in this
                            let cursor = behavior.MouseCursor
                            where cursor != null
                            select cursor;

        return activeCursors.FirstOrDefault();
      }
    }
  }

  /// <summary>
  /// Adds no members of its own; the ready-made default set is the static Standard field, which is
  /// a plain BehaviorList.
  /// </summary>
  public class StandardBehaviors : BehaviorList
  {
    public StandardBehaviors()
    {
    }

    /// <summary>
    /// Order sets priority: clip-plane dragging sees events before navigation, then highlighting,
    /// then selection. Readonly protects only the reference, so the list's contents can still
    /// change, and every user of the field shares them.
    /// </summary>
    public static readonly BehaviorList Standard = new BehaviorList
      {
       new DragClipPlane(), 
       new Navigation(), 
       new Highlight(),
       new Select()
      };
  }
}
