/*
 * Observer counterpart of IBehavior. It has the same notifications with the same parameters, but
 * every method returns void. An implementer can therefore follow workspace input without giving
 * back a Response.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System.Collections.Generic;
    using System.Windows.Input;
    using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;
    using Tekla.Common.Geometry;

    public interface IInputObserver
    {
        void Animate(IWorkspace workspace);

        /// <summary>
        /// As in IBehavior, the target, key and value are untyped objects.
        /// </summary>
        void Timeout(IWorkspace workspace, object target);

        void SwitchSet(IWorkspace workspace, object key, object value);

        void KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys);

        void KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys);

        void MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        /// <summary>
        /// button names the button concerned; mouseButtons is the button state that the other mouse
        /// methods also receive.
        /// </summary>
        void MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        void MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta);

        void TouchDown(IWorkspace workspace, TouchPoint touchPoint);

        /// <summary>
        /// A move gets a list of points, while down and up get one point each.
        /// </summary>
        void TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints);

        void TouchUp(IWorkspace workspace, TouchPoint touchPoint);

        void ToolDown(IWorkspace workspace, TouchPoint point);

        /// <summary>
        /// The tool methods share the touch signatures and TouchPoint type.
        /// </summary>
        void ToolMove(IWorkspace workspace, IList<TouchPoint> points);

        void ToolUp(IWorkspace workspace, TouchPoint point);
    }
}
