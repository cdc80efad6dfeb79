/*
 * Zooms the 3D view with the mouse wheel. Zoom answers a wheel event by calling a ModalZoom, whose
 * constructor applies that first event at once. While the ModalZoom is active, each further wheel
 * event zooms again and restarts a 150 ms timeout. When that timeout arrives for this ModalZoom,
 * it clears its cursor and returns, ending the modal zoom. Each step changes a copy of the
 * workspace camera, which is written back after every notch.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
    public class Zoom : Behavior
    {
        public override Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
        {
            return Response.Call(new ModalZoom(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta));
        }

        private class ModalZoom : ModalBehavior
        {
            private IDisposable timeout;

            public ModalZoom(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
            {
                MouseWheelRotated(workspace, position, mouseButtons, modifierKeys, mouseWheelDelta);
            }

            public override Response Timeout(IWorkspace workspace, object target)
            {
                // Timeouts meant for other targets get Break; only this instance's own timer ends
                // the mode.
                if (target == this)
                {
                    MouseCursor = null;

                    return Response.Return();
                }

                return Response.Break();
            }

            public override Response MouseWheelRotated(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys, double mouseWheelDelta)
            {
                MouseCursor = mouseWheelDelta > 0 ? MouseCursors.ZoomInCursor : MouseCursors.ZoomOutCursor;
                var camera = new Camera(workspace.Camera);
                // One step per 120 units of delta, rounded up. For example, 120 gives 1 step, 240
                // gives 2, 60 gives 1 (0 < 0.5) and 180 gives 2, while a delta of 0 gives none.
                for (int i = 0; i < Math.Abs(mouseWheelDelta / 120); i++)
                {
                    ZoomAt(workspace, camera, position, mouseWheelDelta);
                    // Copying after each step keeps workspace.Camera in line with the copy as the
                    // steps add up.
                    workspace.Camera.CopyFrom(camera);
                }

                // The previous timeout is disposed before a new one is requested, so each
                // ModalZoom keeps at most one pending timeout.
                if (this.timeout != null)
                {
                    this.timeout.Dispose();
                }

                this.timeout = workspace.Manipulator.Timeout(this, TimeSpan.FromMilliseconds(150));

                return Response.Break();
            }

            private static void ZoomAt(IWorkspace workspace, Camera camera, Vector2 position, double mouseWheelDelta)
            {
                if (camera.ProjectionType == ProjectionType.Parallel)
                {
                    // Zooming in shrinks ViewScale by 10% and zooming out grows it by 10%, never
                    // below 0.01. For example, 1.0 becomes 0.9 or 1.1, while at 0.01 zooming in
                    // gives 0.009, which is clamped back to 0.01.
                    double factor = mouseWheelDelta > 0 ? 0.9 : 1.1;
                    double viewScale = Math.Max(0.01, camera.ViewScale * factor);
                    // When the clamp leaves the scale unchanged, the camera is not moved either.
                    if (camera.ViewScale != viewScale)
                    {
                        Vector3 closeToCameraPosition = workspace.Manipulator.ViewToWorld(position).Origin;
                        camera.ViewScale = viewScale;
                        // Moves the camera 10% of the way toward the world point under the cursor
                        // when zooming in, and 10% away from it when zooming out.
                        camera.Location += (closeToCameraPosition - camera.Location) * (Math.Sign(mouseWheelDelta) * 0.1);
                    }
                }
                else
                {
                    // With no geometry under the mouse, one step moves by Direction scaled by
                    // 1000.
                    Vector3 target = camera.Direction * 1000;
                    var geometryPoint = workspace.Manipulator.GeometryUnderMouse;
                    if (geometryPoint != null)
                    {
                        // With geometry under the mouse, a step covers 10% of the distance to it;
                        // below length 0.1 it falls back to 0.1 along Direction, so the camera
                        // keeps moving close to a surface.
                        target = (geometryPoint.Point - camera.Location) * 0.1;
                        if (target.Length < 0.1)
                        {
                            target = camera.Direction * 0.1;
                        }
                    }

                    // Sign(delta) moves the camera forward for zoom in and backward for zoom out.
                    camera.Location += target * Math.Sign(mouseWheelDelta);
                }
            }
        }
    }
}
