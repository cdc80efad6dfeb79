/*
 * Turns the camera in place from a single-finger drag. The base receives the camera's own location
 * as the rotation point, which selects its slower turn-in-place branch and keeps the location
 * fixed. The shared processor's accumulated Translation is applied in the constructor and
 * reapplied in full on each processed move. Added or lifted touches update the processor and
 * return Response.Return.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    internal class ModalSingleFingerTurn : ModalTurnOrOrbit
    {
        private readonly ManipulationProcessor processor;
        
        public ModalSingleFingerTurn(IWorkspace workspace, ManipulationProcessor processor)
            : base(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual), workspace.Camera.Location)
        {
            MouseCursor = MouseCursors.LookAroundCursor;

            this.processor = processor;
            UpdateCamera(workspace, processor.Translation);
        }

        public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            processor.AddManipulator(touchPoint);
            return Response.Return();
        }

        public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
        {
            if (processor.Process(touchPoints))
            {
                UpdateCamera(workspace, processor.Translation);
            }
            return Response.Break();
        }

        public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
        {
            processor.RemoveManipulator(touchPoint);
            return Response.Return();
        }
    }
}
