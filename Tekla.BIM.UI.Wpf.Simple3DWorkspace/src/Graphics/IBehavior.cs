/*
 * Contract for an input handler plugged into a workspace. Every keyboard, mouse, touch, tool,
 * timer, animation and switch notification receives the IWorkspace and returns a Response, whereas
 * the matching IInputObserver methods return nothing. Install and Uninstall bind the handler to a
 * workspace, and the Installed and Uninstalled events let listeners follow that.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;
    using Tekla.Common.Geometry;

    public interface IBehavior
    {
        MouseCursor MouseCursor { get; }

        event EventHandler<WorkspaceEventArgs> Installed;
        event EventHandler<WorkspaceEventArgs> Uninstalled;

        void Install(IWorkspace workspace);

        void Uninstall(IWorkspace workspace);

        Response Animate(IWorkspace workspace);

        /// <summary>
        /// Timeout carries an untyped target, and SwitchSet carries an untyped key and value.
        /// </summary>
        Response Timeout(IWorkspace workspace, object target);

        Response SwitchSet(IWorkspace workspace, object key, object value);

        Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys);

        Response KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys);

        Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        Response MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        Response MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        /// <summary>
        /// The button events pass the button concerned separately from the mouseButtons state that
        /// every mouse method receives.
        /// </summary>
        Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys);

        /// <summary>
        /// The wheel delta is a Double, not a whole count of steps.
        /// </summary>
        Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, Double mouseWheelDelta);

        /// <summary>
        /// Touch down and up carry one TouchPoint, while TouchMove takes a list, so one call can
        /// report several contacts.
        /// </summary>
        Response TouchDown(IWorkspace workspace, TouchPoint touchPoint);

        Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints);

        Response TouchUp(IWorkspace workspace, TouchPoint touchPoint);

        /// <summary>
        /// The tool methods follow the same shape as the touch methods. The TouchPoint alias ties
        /// them to the Simple3DWorkspace TouchPoint type.
        /// </summary>
        Response ToolDown(IWorkspace workspace, TouchPoint point);

        Response ToolMove(IWorkspace workspace, IList<TouchPoint> points);

        Response ToolUp(IWorkspace workspace, TouchPoint point);
    }
}
