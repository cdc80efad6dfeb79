/*
 * Provides an IWorkspace that holds no data and does no work, shared through the single Instance
 * field. Commands return at once, and queries report false, zero or null. Each sub-object property
 * returns the Instance of a matching Default type, such as DefaultWorkspaceManipulator, so
 * repeated reads always yield the same objects. The class has no instance fields, so nothing a
 * caller does to it is remembered.
 */
using System;
using System.Drawing;
using Tekla.Undo;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Empty workspace that ignores all operations.  This class cannot be inherited.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    public sealed class DefaultWorkspace : IWorkspace
    {
        /// <summary>
        /// Represents the singleton instance of the DefaultWorkspace class.
        /// </summary>
        public static readonly DefaultWorkspace Instance = new DefaultWorkspace();

        /// <summary>
        /// Private so that Instance stays the only object of this type.
        /// </summary>
        private DefaultWorkspace()
        {
        }

        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public void Save()
        {
        }

        public void TrimUndoHistory(int maximumUndoHistoryLength)
        {
        }

        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture)
        {
        }

        public Bitmap RenderToBitmap(Size size, ICamera camera = null)
        {
            // No image is produced whatever the size or camera, so callers rendering through this
            // workspace must handle a null bitmap.
            return null;
        }

        /// <summary>
        /// The action is never invoked, so any work it would do is dropped along with its
        /// notifications.
        /// </summary>
        public void SuppressChanges(Action action)
        {
        }

        public ICamera Camera
        {
            get { return DefaultCamera.Instance; }
        }

        public IPicker Picker
        {
            get { return DefaultPicker.Instance; }
        }

        public IPresentationStyle PresentationStyle
        {
            get { return DefaultPresentationStyle.Instance; }
        }

        public IWorkspaceObjects Objects
        {
            get { return DefaultWorkspaceObjects.Instance; }
        }

        public IWorkspaceMarkups Markups
        {
            get { return DefaultWorkspaceMarkups.Instance; }
        }

        public IWorkspaceGraphics Graphics
        {
            get { return DefaultWorkspaceGraphics.Instance; }
        }

        public IWorkspaceClipPlanes ClipPlanes
        {
            get { return DefaultWorkspaceClipPlanes.Instance; }
        }

        public IWorkspaceManipulator Manipulator
        {
            get { return DefaultWorkspaceManipulator.Instance; }
        }

        public IWorkspaceBehaviors Behaviors
        {
            get { return DefaultWorkspaceBehaviors.Instance; }
        }

        public float TransparencyLevel
        {
            get { return 0f; }
            // The assigned value is discarded, so reading TransparencyLevel after a set still
            // gives 0.
            set { }
        }

        public IWorkspaceGrids Grids
        {
            get { return DefaultWorkspaceGrids.Instance; }
        }

        public bool HasChanged
        {
            get { return false; }
            set { }
        }

        public bool CanUndo
        {
            // CanUndo, CanRedo and CanSave all report false, matching Undo, Redo and Save doing
            // nothing.
            get { return false; }
        }

        public bool CanRedo
        {
            get { return false; }
        }

        public bool CanSave
        {
            get { return false; }
        }

        public event EventHandler<ChangedEventArgs> Changed
        {
            // Handlers are neither stored nor raised, so subscribing keeps no reference to the
            // subscriber.
            add { }
            remove { }
        }
    }
}
