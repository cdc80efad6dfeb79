/*
 * Ordered list of input behaviors bound to one workspace. A behavior is installed when it enters
 * the list and uninstalled when it leaves. Every input notification goes through Invoke, which
 * offers it to behaviors from index 0 onward. The Response a behavior returns decides whether
 * dispatch stops, removes that behavior, pushes a new one to the front, or replaces it in place.
 * After each list change and each dispatch, the mouse cursor is recomputed from the first behavior
 * that supplies one, so index 0 has priority for both input and cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Tekla.ModelSharingFoundation.Wpf;
using TouchPoint = Tekla.BIM.UI.Wpf.Simple3DWorkspace.TouchPoint;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal class WorkspaceBehaviors : IWorkspaceBehaviors, IInputObserver
    {
        private readonly IWorkspace workspace;
        /// <summary>
        /// Order is significant: index 0 receives input first and its cursor wins, and Call
        /// responses insert here at 0.
        /// </summary>
        private readonly List<IBehavior> behaviors = new List<IBehavior>();

        public WorkspaceBehaviors(IWorkspace workspace)
        {
            if (workspace == null) throw new ArgumentNullException("workspace");
            this.workspace = workspace;
        }

        public void Clear()
        {
            // Each behavior is uninstalled before the list is emptied, so none stays hooked to the
            // workspace; the cursor then falls back to MouseCursors.Default.
            behaviors.ForEach(behavior => behavior.Uninstall(workspace));
            behaviors.Clear();
            UpdateMouseCursor();
        }

        public void Add(IBehavior behavior)
        {
            // Add and Insert skip a null behavior instead of storing it.
            if (behavior == null) return;

            behaviors.Add(behavior);
            // Install runs after the behavior is stored, so it is already in the list when
            // installed.
            behavior.Install(workspace);
            UpdateMouseCursor();
        }

        public void Insert(int index, IBehavior behavior)
        {
            if (behavior == null) return;

            // Insert at 0 is how a Call response puts a behavior ahead of every other one.
            behaviors.Insert(index, behavior);
            behavior.Install(workspace);
            UpdateMouseCursor();
        }

        public bool Remove(IBehavior behavior)
        {
            // Uninstall and the cursor refresh happen only if the behavior was present; an unknown
            // behavior changes nothing and returns false.
            if(behaviors.Remove(behavior))
            {
                behavior.Uninstall(workspace);
                UpdateMouseCursor();
                return true;
            }

            return false;
        }

        public void RemoveAt(int index)
        {
            // The behavior is read before removal so it can still be uninstalled; a bad index
            // throws here before anything changes.
            var behavior = behaviors[index];
            behaviors.RemoveAt(index);
            behavior.Uninstall(workspace);
            UpdateMouseCursor();
        }

        public bool Contains(IBehavior behavior)
        {
            return behaviors.Contains(behavior);
        }

        public int IndexOf(IBehavior behavior)
        {
            return behaviors.IndexOf(behavior);
        }

        public void CopyTo(IBehavior[] array, int arrayIndex)
        {
            behaviors.CopyTo(array, arrayIndex);
        }

        public IEnumerator<IBehavior> GetEnumerator()
        {
            return behaviors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Each IInputObserver member forwards its event unchanged to Invoke and passes the
        /// workspace argument it received, not the stored field.
        /// </summary>
        void IInputObserver.Animate(IWorkspace workspace)
        {
            Invoke(behavior => behavior.Animate(workspace));
        }

        void IInputObserver.Timeout(IWorkspace workspace, object target)
        {
            Invoke(behavior => behavior.Timeout(workspace, target));
        }

        void IInputObserver.SwitchSet(IWorkspace workspace, object key, object value)
        {
            Invoke(behavior => behavior.SwitchSet(workspace, key, value));
        }

        void IInputObserver.KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.KeyDown(workspace, key, modifierKeys));
        }

        void IInputObserver.KeyUp(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.KeyUp(workspace, key, modifierKeys));
        }

        void IInputObserver.MouseMoved(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseMoved(workspace, position, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseHover(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseHover(workspace, position, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseLeave(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseLeave(workspace, position, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseButtonDown(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseButtonDown(workspace, position, button, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseButtonUp(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseButtonUp(workspace, position, button, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseButtonDoubleClicked(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseButtonDoubleClicked(workspace, position, button, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseModifierKeysChanged(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            Invoke(behavior => behavior.MouseModifierKeysChanged(workspace, position, mouseButtons, modifierKeys));
        }

        void IInputObserver.MouseWheelRotated(IWorkspace workspace, Tekla.Common.Geometry.Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
        {
            Invoke(behavior => behavior.MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta));
        }

        void IInputObserver.TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            Invoke(behaviour => behaviour.TouchDown(workspace, touchPoint));
        }

        void IInputObserver.TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
        {
            Invoke(behaviour => behaviour.TouchMove(workspace, touchPoints));
        }

        void IInputObserver.TouchUp(IWorkspace workspace, TouchPoint touchPoint)
        {
            Invoke(behaviour => behaviour.TouchUp(workspace, touchPoint));
        }

        void IInputObserver.ToolDown(IWorkspace workspace, TouchPoint point)
        {
             Invoke(behaviour => behaviour.ToolDown(workspace, point));
        }

        void IInputObserver.ToolMove(IWorkspace workspace, IList<TouchPoint> points)
        {
            Invoke(behaviour => behaviour.ToolMove(workspace, points));
        }

        void IInputObserver.ToolUp(IWorkspace workspace, TouchPoint point)
        {
            Invoke(behaviour => behaviour.ToolUp(workspace, point));
        }

        /// <summary>
        /// Walks behaviors from index 0 and stops at the first response that is not Continue. Break
        /// stops with no change. Return removes and uninstalls the responder. Call installs Target
        /// at index 0. SwitchTo replaces the responder at its index. Each list change ends the loop
        /// at once, so shifted indices are never revisited in this pass. Example: with [A, B], A
        /// continues and B returns Call(C); the list becomes [C, A, B], and C gets the next event
        /// first.
        /// </summary>
        private void Invoke(Func<IBehavior, Response> processInput)
        {
            for (int i = 0; i < behaviors.Count; i++)
            {
                var behavior = behaviors[i];
                var response = processInput(behavior);

                if (response.IsBreak)
                {
                    break;
                }
                else if (response.IsReturn)
                {
                    RemoveAt(i);
                    break;
                }
                else if (response.IsCall)
                {
                    Insert(0, response.Target);
                    break;
                }
                else if (response.IsSwitchTo)
                {
                    this[i] = response.Target;
                    break;
                }
            }
            // Runs after every dispatch, including Break and all-Continue passes, so the cursor is
            // re-read from the behaviors each time input arrives.
            UpdateMouseCursor();
        }

        /// <summary>
        /// The first behavior in list order with a non-null MouseCursor sets the cursor; if none
        /// has one, or the list is empty, MouseCursors.Default is used.
        /// </summary>
        private void UpdateMouseCursor()
        {
            MouseCursor mouseCursor = MouseCursors.Default;

            for (int i = 0; i < behaviors.Count; i++)
            {
                var behavior = behaviors[i];
                var tempMouseCursor = behavior.MouseCursor;
                if (tempMouseCursor != null)
                {
                    mouseCursor = tempMouseCursor;
                    break;
                }
            }

            workspace.Manipulator.MouseCursor = mouseCursor;
        }

        #region IList<IBehavior> implementation

        public IBehavior this[int index]
        {
            get
            {
                return behaviors[index];
            }
            set
            {
                // Assigning the same reference does nothing, so SwitchTo with the current behavior
                // does not reinstall it. Otherwise the new value is stored first, then the old one
                // is uninstalled and the new one installed.
                var original = behaviors[index];
                if (!ReferenceEquals(original, value))
                {
                    behaviors[index] = value;
                    original.Uninstall(workspace);
                    value.Install(workspace);
                    UpdateMouseCursor();
                }
            }
        }

        public int Count
        {
            get { return behaviors.Count; }
        }

        /// <summary>
        /// Implemented explicitly, so it is visible only through ICollection; this list always
        /// accepts changes.
        /// </summary>
        bool ICollection<IBehavior>.IsReadOnly { get { return false; } }

        #endregion
    }
}
