/*
 * Central workspace contract. It gives access to the camera, the picker, the presentation style
 * and the collections of objects, markups, graphics, clip planes, behaviors and grids, and it adds
 * undo through IUndo. Changes surface through the Changed event and the settable HasChanged flag.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using System.Drawing;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Undo;

    public interface IWorkspace : IUndo
    {
        ICamera Camera { get; }

        IPicker Picker { get; }

        IPresentationStyle PresentationStyle { get; }

        IWorkspaceObjects Objects { get; }

        IWorkspaceMarkups Markups { get; }

        IWorkspaceGraphics Graphics { get; }

        IWorkspaceClipPlanes ClipPlanes { get; }

        IWorkspaceManipulator Manipulator { get; }

        IWorkspaceBehaviors Behaviors { get; }

        IWorkspaceGrids Grids { get; }

        float TransparencyLevel { get; set; }

        bool HasChanged { get; set; }

        event EventHandler<ChangedEventArgs> Changed;

        /// <summary>
        /// camera is optional and defaults to null.
        /// </summary>
        Bitmap RenderToBitmap(Size size, ICamera camera = null);

        void SuppressChanges(Action action);
    }
}
