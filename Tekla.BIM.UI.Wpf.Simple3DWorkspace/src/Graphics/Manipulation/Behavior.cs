/*
 * Gives every workspace behaviour a default answer, so a subclass overrides only the inputs it
 * cares about. Install and Uninstall run the subclass hook first and then raise the matching event
 * with the workspace. Handlers of Installed therefore see a behaviour that has finished its own
 * setup, and handlers of Uninstalled see one that has finished its teardown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Tekla.Common.Geometry;
using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation
{
    /// <summary>
    /// Base of the behaviours: every input is passed on (Continue) unless a subclass answers it.
    /// </summary>
    public abstract class Behavior : IBehavior
    {
        /// <summary>
        /// Only subclasses can set the cursor; the base class never assigns it.
        /// </summary>
        public MouseCursor MouseCursor { get; protected set; }

        public event EventHandler<WorkspaceEventArgs> Installed;
        public event EventHandler<WorkspaceEventArgs> Uninstalled;

        public void Install(IWorkspace workspace)
        {
            OnInstalled(workspace);
            Installed.Raise(this, new WorkspaceEventArgs(workspace));
        }

        public void Uninstall(IWorkspace workspace)
        {
            OnUninstalled(workspace);
            Uninstalled.Raise(this, new WorkspaceEventArgs(workspace));
        }

        /// <summary>
        /// These hooks are empty here, so a subclass that needs no setup or teardown does not
        /// override them.
        /// </summary>
        protected virtual void OnInstalled(IWorkspace workspace) { }

        protected virtual void OnUninstalled(IWorkspace workspace) { }

        /// <summary>
        /// The answer of every input a subclass does not handle.
        /// </summary>
        protected virtual Response Unhandled() { return Response.Continue(); }

        /// <summary>
        /// Animate, Timeout and SwitchSet answer Continue directly instead of going through
        /// Unhandled. A subclass whose Unhandled answers Break, as ModalBehavior does, still lets
        /// these reach the behaviours below it.
        /// </summary>
        public virtual Response Animate(IWorkspace workspace) { return Response.Continue(); }

        public virtual Response Timeout(IWorkspace workspace, object target) { return Response.Continue(); }

        public virtual Response SwitchSet(IWorkspace workspace, object key, object value) { return Response.Continue(); }

        /// <summary>
        /// Every input handler from here down returns Unhandled(). Overriding that one method
        /// changes the answer for all keyboard, mouse, touch and tool input the subclass does not
        /// handle itself.
        /// </summary>
        public virtual Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Unhandled(); }

        public virtual Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta) { return Unhandled(); }

        /// <summary>
        /// TouchDown and TouchUp get the single point that went down or up. TouchMove gets a list
        /// that can hold points of several devices, so a subclass filters it; ModalFreehandEraser
        /// keeps only the ids in its Devices.
        /// </summary>
        public virtual Response TouchDown(IWorkspace workspace, TouchPoint touchPoint) { return Unhandled(); }

        public virtual Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints) { return Unhandled(); }

        public virtual Response TouchUp(IWorkspace workspace, TouchPoint touchPoint) { return Unhandled(); }

        /// <summary>
        /// The tool handlers have the same shape as the touch handlers: one point for down and up,
        /// and a list for move.
        /// </summary>
        public virtual Response ToolDown(IWorkspace workspace, TouchPoint point) { return Unhandled(); }

        public virtual Response ToolMove(IWorkspace workspace, IList<TouchPoint> points) { return Unhandled(); }

        public virtual Response ToolUp(IWorkspace workspace, TouchPoint point) { return Unhandled(); }
    }
}
