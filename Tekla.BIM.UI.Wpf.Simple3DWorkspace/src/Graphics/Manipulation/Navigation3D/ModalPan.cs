/*
 * Pans the camera by dragging. The offset from the start point, multiplied by a
 * world-units-per-pixel scale, moves a working copy of the camera along its right and up axes. The
 * copy is then written into the workspace camera. Initialize must run first, as both constructors
 * ensure, because it fixes the start point, the original location and the scale that every Pan
 * call reads. Each Pan starts from the original location, so offsets are absolute rather than
 * cumulative, and Escape restores that location.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
    public class ModalPan : ModalBehavior
    {
        private Camera camera;
        private Vector2 mousePosition;
        private Vector3 originalLocation;
        private double scale;
        /// <summary>
        /// Only the public constructor sets this. The protected one used by the touch subclasses
        /// leaves the default, and those subclasses call Pan directly.
        /// </summary>
        private readonly MouseButtons trackedButton;

        public ModalPan(IWorkspace workspace, Vector2 position, MouseButtons trackedButton)
            : this(workspace, position)
        {
            this.trackedButton = trackedButton;
        }

        protected ModalPan(IWorkspace workspace, Vector2 origin)
        {
            Initialize(workspace, origin);

            // A zero offset is applied here, so the workspace camera is written once at the
            // original location.
            Pan(workspace, origin);
        }

        public override Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
        {
            if (key == Key.Escape)
            {
                camera.Location = originalLocation;
                workspace.Camera.CopyFrom(camera);
                return Response.Return();
            }

            return Response.Break();
        }
        
        public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            // Only moves whose pressed buttons exactly equal the tracked button pan. If an extra
            // button is also held, the move is ignored.
            if (mouseButtons == trackedButton)
            {
                Pan(workspace, position);
            }
            return Response.Break();
        }

        public override Response MouseButtonUp(IWorkspace workspace, Vector2 position, MouseButtons button, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            if (button == trackedButton)
                return Response.Return();
            return Response.Break();
        }

        private void Initialize(IWorkspace workspace, Vector2 position)
        {
            MouseCursor = MouseCursors.DraggingHandCursor;

            mousePosition = position;
            camera = new Camera(workspace.Camera);
            originalLocation = camera.Location;

            if (camera.ProjectionType == ProjectionType.Parallel)
            {
                scale = camera.ViewScale;
            }
            else
            {
                var distance = 10000.0;
                var viewSize = workspace.Manipulator.ViewSize;
                var geometryPoint = workspace.Manipulator.PickGeometry(position);
                if (geometryPoint != null)
                {
                    var fromCameraToWorldPoint = workspace.Camera.Location - geometryPoint.Point;
                    distance = fromCameraToWorldPoint.Length;
                }
                // Example: a 60° view angle, a picked point 10000 away and a 1000 × 800 view give
                // tan(30°) × 10000 / 500 ≈ 11.5 world units per pixel. With no picked point the
                // distance defaults to 10000.
                scale = Math.Tan(camera.ViewAngle.ToRadians() / 2.0) * distance / (Math.Max(viewSize.X, viewSize.Y) / 2.0);
            }
        }

        protected void Pan(IWorkspace workspace, Vector2 position)
        {
            var translation = position - mousePosition;
            Pan(workspace, translation.AsVector());
        }

        protected void Pan(IWorkspace workspace, Vector translation)
        {
            camera.Location = originalLocation - (camera.Right * (translation.X * scale)) + (camera.Up * (translation.Y * scale));
            workspace.Camera.CopyFrom(camera);
        }
    }
}
