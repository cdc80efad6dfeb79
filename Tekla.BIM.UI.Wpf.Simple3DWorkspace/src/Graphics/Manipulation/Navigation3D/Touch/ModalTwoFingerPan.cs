/*
 * Pans the camera from a two- or multi-finger drag, starting at the gesture's origin and
 * offsetting by the shared processor's total Translation. The translation accumulated before
 * construction is applied at once, and each processed move replaces it with the new total, since
 * Pan always starts from the original location. Added or lifted touches update the processor and
 * return Response.Return.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System.Collections.Generic;
    using System.Windows;

    internal class ModalTwoFingerPan : ModalPan
    {
        private readonly ManipulationProcessor processor;

        public ModalTwoFingerPan(IWorkspace workspace, ManipulationProcessor processor)
            : base(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual))
        {
            this.processor = processor;
            Pan(workspace, this.processor.Translation);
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
                Pan(workspace, processor.Translation);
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
