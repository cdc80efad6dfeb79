/*
 * Watches touch input and hands each detected gesture to a modal behavior. Touch points go into
 * one shared processor. When a move is processed and reports a manipulation type, a matching modal
 * behavior is built on that same processor and returned through Response.Call, so it continues the
 * gesture from the processor's state. Pen contacts are only added to and removed from a separate
 * processor. Every other case returns Response.Continue.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System.Collections.Generic;

    public class TouchNavigation : Behavior
    {
        /// <summary>
        /// This processor is passed to each modal behavior started here, so their add and remove
        /// calls update this same instance.
        /// </summary>
        private readonly ManipulationProcessor processorTouch = new ManipulationProcessor();
        private readonly ManipulationProcessorPen processorPen = new ManipulationProcessorPen();
        
        public TouchNavigation(NavigationModes navigationMode)
        {
            NavigationMode = navigationMode;
        }


        public override Response TouchDown(IWorkspace workspace, TouchPoint touchPoint)
        {
            processorTouch.AddManipulator(touchPoint);
            return Response.Continue();
        }

        public override Response TouchMove(IWorkspace workspace, IList<TouchPoint> touchPoints)
        {
            if (processorTouch.Process(touchPoints))
            {
                switch (processorTouch.ActiveManipulationType)
                {
                    case ManipulationTypes.SingleFingerDrag:
                        // Single-finger drags follow NavigationMode. A mode not listed here breaks
                        // out and returns Response.Continue.
                        switch (NavigationMode)
                        {
                            case NavigationModes.Pan:
                                return Response.Call(new ModalSingleFingerPan(workspace, processorTouch));
                            case NavigationModes.Rotate:
                                return Response.Call(new ModalSingleFingerOrbit(workspace, processorTouch));
                            case NavigationModes.TurnHead:
                                return Response.Call(new ModalSingleFingerTurn(workspace, processorTouch));
                            case NavigationModes.Walk:
                                return Response.Call(new ModalSingleFingerWalk(workspace, processorTouch));
                        }
                        break;
                    case ManipulationTypes.TwoFingerDrag:
                    case ManipulationTypes.MultiFingerDrag:
                        // Two- and multi-finger drags pan in every mode except Pan, where they
                        // orbit.
                        return NavigationMode != NavigationModes.Pan ? Response.Call(new ModalTwoFingerPan(workspace, processorTouch)) : Response.Call(new ModalTwoFingerOrbit(workspace, processorTouch));
                    case ManipulationTypes.TwoFingerPinch:
                        // A pinch zooms in every mode.
                        return Response.Call(new ModalTwoFingerZoom(workspace, processorTouch));
                }
            }

            return Response.Continue();
        }

        public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
        {
            processorTouch.RemoveManipulator(touchPoint);
            return Response.Continue();
        }

        public override Response ToolDown(IWorkspace workspace, TouchPoint point)
        {
            processorPen.AddManipulator(point);
            return Response.Continue();
        }

        /// <summary>
        /// Pen moves are not processed.
        /// </summary>
        public override Response ToolMove(IWorkspace workspace, IList<TouchPoint> points)
        {
            return Response.Continue();
        }

        public override Response ToolUp(IWorkspace workspace, TouchPoint point)
        {
            processorPen.RemoveManipulator(point);
            return Response.Continue();
        }

        /// <summary>
        /// This is read only when a drag starts a modal behavior, so changing it affects the next
        /// gesture, not one in progress.
        /// </summary>
        public NavigationModes NavigationMode { get; set; }
    }
}
