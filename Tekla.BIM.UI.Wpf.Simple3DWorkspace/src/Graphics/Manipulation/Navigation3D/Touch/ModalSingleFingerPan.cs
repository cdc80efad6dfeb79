/*
 * Pans the camera from a single-finger drag, taking the drag's origin as the pan start and the
 * processor's Translation as the offset. The processor that detected the drag is shared, so its
 * accumulated Translation is applied in the constructor and the total is reapplied on each
 * processed move. Added or lifted touches update that processor and return Response.Return.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System.Collections.Generic;
    using System.Windows;

    internal class ModalSingleFingerPan : ModalPan
    {
        private readonly ManipulationProcessor processor;

        public ModalSingleFingerPan(IWorkspace workspace, ManipulationProcessor processor)
            : base(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual))
        {
            this.processor = processor;
            Pan(workspace, processor.Translation);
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
