/*
 * Orbits the camera from a two- or multi-finger drag about the geometry picked under the gesture's
 * origin, falling back to a point on the view ray. It uses the processor that detected the
 * gesture, so the Translation accumulated so far is applied immediately. Each processed move then
 * reapplies the total through UpdateCamera. Added or lifted touches update the processor and
 * return Response.Return.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    internal class ModalTwoFingerOrbit : ModalTurnOrOrbit
    {
        private readonly ManipulationProcessor processor;

        public ModalTwoFingerOrbit(IWorkspace workspace, ManipulationProcessor processor)
            : base(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual), GetRotationPoint(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual)))
        {
            MouseCursor = MouseCursors.OrbitCursor;

            this.processor = processor;
            UpdateCamera(workspace, this.processor.Translation);
        }

        public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            processor.AddManipulator(touchPoint);
            return Response.Return();
        }

        public override Response TouchMove(IWorkspace workspace, System.Collections.Generic.IList<TouchPoint> touchPoints)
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
