/*
 * Zooms the camera from a two-finger pinch about the point under the pinch origin. The constructor
 * fixes the offset from the camera to that point. Every processed move then rebuilds a camera from
 * the untouched original copy, applies the processor's total Expansion and writes the result to
 * the workspace, so steps never compound.
 */
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System;
    using System.Collections.Generic;

    internal class ModalTwoFingerZoom : ModalBehavior
    {
        private const double ZoomFactor = 1.004;    
        private readonly ManipulationProcessor processor;
        private Camera originalCamera;
        /// <summary>
        /// Offset from the original camera location to the zoom target, fixed for the whole
        /// gesture.
        /// </summary>
        private Vector3 fromCameraToPoint;

        public ModalTwoFingerZoom(IWorkspace workspace, ManipulationProcessor processor)
        {
            this.processor = processor;
            originalCamera = new Camera(workspace.Camera);

            var originCoordinate = processor.Origin.AsVector2(workspace.Manipulator.Visual);
            if (workspace.Camera.ProjectionType == ProjectionType.Parallel)
            {
                fromCameraToPoint = workspace.Manipulator.ViewToWorld(originCoordinate).Origin - workspace.Camera.Location;
            }
            else
            {
                var geometry = workspace.Manipulator.PickGeometry(originCoordinate);
                if (geometry != null)
                {
                    fromCameraToPoint = geometry.Point - workspace.Camera.Location;
                }
                else
                {
                    fromCameraToPoint = workspace.Camera.Direction * 1000;
                }
                // Targets nearer than 5000, including the 1000 fallback used when nothing is
                // picked, are replaced by a point 5000 along the view direction.
                if (fromCameraToPoint.Length < 5000)
                {
                    fromCameraToPoint = workspace.Camera.Direction * 5000;
                }
            }

            
            var camera = new Camera(originalCamera);
            Zoom(workspace, camera, processor.Expansion);
            
            workspace.Camera.CopyFrom(camera);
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
                
                var camera = new Camera(originalCamera);
                Zoom(workspace, camera, processor.Expansion);
                
                workspace.Camera.CopyFrom(camera);
            }
            return Response.Break();
        }

        public override Response TouchUp(IWorkspace workspace, TouchPoint touchPoint)
        {
            processor.RemoveManipulator(touchPoint);
            return Response.Return();
        }
        
        private void Zoom(IWorkspace workspace, Camera camera, double expansion)
        {
            // Don't allow zooming in too fast
            double scaleChange = Math.Pow(ZoomFactor, -expansion);

            if (camera.ProjectionType == ProjectionType.Parallel)
            {
                camera.ViewScale = Math.Max(0.1, camera.ViewScale * scaleChange);
            }

            camera.Location = camera.Location + fromCameraToPoint * (1 - scaleChange);

            // Positive expansion shows the zoom-in cursor; zero or negative shows zoom-out.
            MouseCursor = expansion > 0.0 ? MouseCursors.ZoomInCursor : MouseCursors.ZoomOutCursor;
        }
    }
}
