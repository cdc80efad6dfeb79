/*
 * Modal walk navigation: each mouse move walks the camera through the base class, and a left
 * release ends the mode. Escape puts the camera back at its original location and ends the mode.
 * All other keys and buttons are consumed with Break.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
  using System.Windows.Input;

  using Tekla.Common.Geometry;

  public class ModalWalk : ModalWalkBase
  {
    public ModalWalk(IWorkspace workspace, Vector2 position)
      : base(workspace, position)
    {
    }

    public override Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
    {
      if (key == Key.Escape)
      {
        // Only the location is reset before it is copied to the workspace camera.
        this.Camera.Location = this.OriginalLocation;
        workspace.Camera.CopyFrom(this.Camera);

        return Response.Return();
      }

      return Response.Break();
    }

    public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      this.Walk(workspace, position);
      return Response.Break();
    }

    public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
    {
      if (button == MouseButtons.Left)
      {
        return Response.Return();
      }

      return Response.Break();
    }
  }
}
