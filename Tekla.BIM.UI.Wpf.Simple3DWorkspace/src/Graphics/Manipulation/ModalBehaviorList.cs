/*
 * Combines several behaviors into one behavior that passes every input callback to its members in
 * list order. Each input method wraps its call in a lambda and hands it to Invoke, which stops at
 * the first member whose response is not Continue and returns that response. If every member
 * continues, or the list is empty, the combined result is Break. Install and Uninstall instead
 * reach every member and then raise the list's own event, and MouseCursor takes the first non-null
 * cursor from the members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation
{
    /// <summary>
    /// Because the list is itself an IBehavior, it can be nested inside another list or used
    /// wherever a single behavior is expected.
    /// </summary>
    public class ModalBehaviorList : List<IBehavior>, IBehavior
    {
        public ModalBehaviorList()
        {
            
        }

        /// <summary>
        /// With params, callers can write new ModalBehaviorList(a, b, c), and the argument order
        /// becomes the dispatch order.
        /// </summary>
        public ModalBehaviorList(params IBehavior[] behaviors) : base(behaviors)
        {
        }

        public ModalBehaviorList(IEnumerable<IBehavior> behaviors) : base(behaviors){}
        public void Install(IWorkspace workspace)
        {
            // Every member is installed in list order before Installed is raised, so handlers of
            // the event run after all members have been installed.
            this.ForEach(behavior => behavior.Install(workspace));
            this.Installed.Raise(this, new WorkspaceEventArgs(workspace));
        }

        public void Uninstall(IWorkspace workspace)
        {
            // Uninstall also runs in list order, not in reverse, and raises Uninstalled only after
            // every member has been handled.
            this.ForEach(behavior => behavior.Uninstall(workspace));
            this.Uninstalled.Raise(this, new WorkspaceEventArgs(workspace));
        }

        public Response Animate(IWorkspace workspace) { return Invoke(behavior => behavior.Animate(workspace)); }

        public Response Timeout(IWorkspace workspace, object target) { return Invoke(behavior => behavior.Timeout(workspace, target)); }

        public Response SwitchSet(IWorkspace workspace, object key, object value) { return Invoke(behavior => behavior.SwitchSet(workspace, key, value)); }

        public Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys) { return Invoke(behavior => behavior.KeyDown(workspace, key, modifierKeys)); }

        public Response KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys) { return Invoke(behavior => behavior.KeyUp(workspace, key, modifierKeys)); }

        public Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behaviour => behaviour.MouseMoved(workspace, position, mouseButtons, modifierKeys)); }

        public Response MouseHover(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behaviour => behaviour.MouseHover(workspace, position, mouseButtons, modifierKeys)); }

        public Response MouseLeave(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behaviour => behaviour.MouseLeave(workspace, position, mouseButtons, modifierKeys)); }

        public Response MouseButtonDown(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behavior => behavior.MouseButtonDown(workspace, position, button, mouseButtons, modifierKeys)); }

        public Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behavior => behavior.MouseButtonUp(workspace, position, button, mouseButtons, modifierKeys)); }

        public Response MouseButtonDoubleClicked(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behavior => behavior.MouseButtonDoubleClicked(workspace, position, button, mouseButtons, modifierKeys)); }

        public Response MouseModifierKeysChanged(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys) { return Invoke(behaviour => behaviour.MouseModifierKeysChanged(workspace, position, mouseButtons, modifierKeys)); }

        public Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta) { return Invoke(behaviour => behaviour.MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta)); }

        public Response TouchDown(IWorkspace workspace, TouchPoint touchPoint) { return Invoke(behaviour => behaviour.TouchDown(workspace, touchPoint)); }

        public Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints) { return Invoke(behaviour => behaviour.TouchMove(workspace, touchPoints)); }

        public Response TouchUp(IWorkspace workspace, TouchPoint touchPoints) { return Invoke(behaviour => behaviour.TouchUp(workspace, touchPoints)); }

        public Response ToolDown(IWorkspace workspace, TouchPoint point) { return Invoke(behaviour => behaviour.ToolDown(workspace, point)); }

        public Response ToolMove(IWorkspace workspace, IList<TouchPoint> points) { return Invoke(behaviour => behaviour.ToolMove(workspace, points)); }

        public Response ToolUp(IWorkspace workspace, TouchPoint point) { return Invoke(behaviour => behaviour.ToolUp(workspace, point)); }

        /// <summary>
        /// Shared dispatch for all input callbacks. Example: with members A, B and C, if A returns
        /// Continue and B returns Break, then C is never called and B's Break is returned.
        /// </summary>
        private Response Invoke(Func<IBehavior, Response> processInput)
        {
            // Count is read again on each pass, so a member appended during dispatch is still
            // reached in the same call.
            for (int i = 0; i < this.Count; i++)
            {
                Response result = processInput(this[i]);
                if (!result.IsContinue)
                {
                    return result;
                }
            }

            // Reached when the list is empty or every member answered Continue; the Continue
            // itself is not passed upward.
            return Response.Break();
        }

        public MouseCursor MouseCursor
        {
            get
            {
                // Each member's MouseCursor getter is read lazily in list order until
                // FirstOrDefault finds a non-null cursor, so later members' getters are not
                // called.
                IEnumerable<MouseCursor> mouseCursors = this
                    .Select(behavior => new
                    {
                        behavior,
                        mouseCursor = behavior.MouseCursor
                    })
                    .Where(c => c.mouseCursor != null)
                    .Select(c => c.mouseCursor);

                // Null when no member supplies a cursor.
                return mouseCursors.FirstOrDefault();
            }
        }

        public event EventHandler<WorkspaceEventArgs> Installed;
        public event EventHandler<WorkspaceEventArgs> Uninstalled;
    }
}
