/*
 * Implements IWorkspace for tests with a fresh Camera and real object, markup, clip plane and grid
 * components, all built on one view and sharing one presentation style. The rest of the interface
 * is absent. The picker, graphics, manipulator and behaviours are null. Undo, redo, save and
 * rendering throw NotSupportedException, and the Can flags are false. Changed keeps no handlers,
 * so no subscriber is ever notified.
 */
using System;
using System.Drawing;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Tests
{
    /// <summary>
    /// The parts of a workspace that need no WPF window: its view components without the viewport,
    /// the manipulator and the picker.
    /// </summary>
    internal sealed class TestWorkspace : IWorkspace
    {
        public TestWorkspace(View view)
        {
            // A single style instance is handed to all four components, so they present with the
            // same settings.
            var presentationStyle = new WorkspacePresentationStyle();
            PresentationStyle = presentationStyle;
            Objects = new WorkspaceObjects(view, presentationStyle);
            Markups = new WorkspaceMarkups(view, presentationStyle);
            ClipPlanes = new WorkspaceClipPlanes(view, presentationStyle);
            Grids = new WorkspaceGrids(view, presentationStyle);
        }

        public ICamera Camera { get; } = new Camera();
        public IPicker Picker { get { return null; } }
        public IPresentationStyle PresentationStyle { get; private set; }
        public IWorkspaceObjects Objects { get; private set; }
        public IWorkspaceMarkups Markups { get; private set; }
        public IWorkspaceGraphics Graphics { get { return null; } }
        public IWorkspaceClipPlanes ClipPlanes { get; private set; }
        public IWorkspaceManipulator Manipulator { get { return null; } }
        public IWorkspaceBehaviors Behaviors { get { return null; } }
        public IWorkspaceGrids Grids { get; private set; }
        /// <summary>
        /// Starts at 1.
        /// </summary>
        public float TransparencyLevel { get; set; } = 1f;
        public bool HasChanged { get; set; }
        public bool CanUndo { get { return false; } }
        public bool CanRedo { get { return false; } }
        public bool CanSave { get { return false; } }

        /// <summary>
        /// The accessors are empty, so subscribing and unsubscribing do nothing.
        /// </summary>
        public event EventHandler<ChangedEventArgs> Changed { add { } remove { } }

        public Bitmap RenderToBitmap(Size size, ICamera camera = null) { throw new NotSupportedException(); }
        /// <summary>
        /// Runs the action at once, since there are no change notifications to hold back.
        /// </summary>
        public void SuppressChanges(Action action) { action(); }
        public void Undo() { throw new NotSupportedException(); }
        public void Redo() { throw new NotSupportedException(); }
        public void Save() { throw new NotSupportedException(); }
        /// <summary>
        /// No history is kept, so trimming and discarding do nothing.
        /// </summary>
        public void TrimUndoHistory(int maximumUndoHistoryLength) { }
        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture) { }
    }
}
