/*
 * Rotates the camera from a drag, either orbiting it about a picked point or turning it in place
 * when the rotation point is the camera location. Initialize records an untouched copy of the
 * starting camera, a working copy, and the rotation point's offsets along the original forward,
 * right and up axes. Each update converts the original view direction to spherical angles and
 * shifts them by the total drag from OriginalPosition. It then rebuilds direction and up and
 * places the camera so the rotation point keeps those same offsets. Escape writes back the
 * untouched copy.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
    public abstract class ModalTurnOrOrbit : ModalBehavior
    {
        private const double MinAngle = 0d;
        private const double MaxAngle = Math.PI;

        // Axis locking angles chosen to divide a circle into a uniform number of increments
        private const double AxisLockAngleX = 22.5;
        private const double AxisLockAngleY = 15;

        private Vector3 rotationPoint;
        private Camera originalCamera;
        private Camera currentCamera;
        private double scaleForward;
        private double scaleRight;
        private double scaleUp;

        protected ModalTurnOrOrbit(IWorkspace workspace, Vector2 origin, Vector3 rotationPoint)
        {
            Initialize(workspace, origin, rotationPoint);

            var translation = origin - OriginalPosition;
            UpdateCamera(workspace, translation.AsVector());
        }
        
        public override Response KeyDown(IWorkspace workspace, Key key, ModifierKeys modifierKeys)
        {
            if (key == Key.Escape)
            {
                workspace.Camera.CopyFrom(originalCamera);
                return Response.Return();
            }

            return Response.Break();
        }

        public override Response MouseMoved(IWorkspace workspace, Vector2 position, MouseButtons mouseButtons, ModifierKeys modifierKeys)
        {
            var translation = position - OriginalPosition;
            UpdateCamera(workspace, translation.AsVector());
            return Response.Break();
        }

        protected static Vector3 GetRotationPoint(IWorkspace workspace, Vector2 position)
        {
            var geometryPoint = workspace.Manipulator.PickGeometry(position);
            if (geometryPoint != null)
            {
                return geometryPoint.Point;
            }

            // If nothing is picked, the point at parameter 100 along the view ray through the
            // position is used instead.
            return workspace.Manipulator.ViewToWorld(position).GetPointAt(100);
        }
        
        private void Initialize(IWorkspace workspace, Vector2 position, Vector3 rotationPoint)
        {
            originalCamera = new Camera(workspace.Camera);
            currentCamera = new Camera(workspace.Camera);

            OriginalPosition = position;
            this.rotationPoint = rotationPoint;

            // The offsets are measured once against the original camera and reused by every
            // update, which keeps the rotation point fixed relative to the view.
            var diff = rotationPoint - originalCamera.Location;
            scaleForward = diff.Dot(originalCamera.Direction);
            scaleRight = diff.Dot(originalCamera.Right);
            scaleUp = diff.Dot(originalCamera.Up);
        }

        protected void UpdateCamera(IWorkspace workspace, Vector translation)
        {
            TurnOrOrbitCamera(translation);
            workspace.Camera.CopyFrom(currentCamera);
        }

        private void TurnOrOrbitCamera(Vector translation)
        {
            var polar = originalCamera.Direction.DirectionToSpherical(originalCamera.Up);
            var delta = translation / 720; 

            // This is the turn-in-place case. A 720-pixel drag gives delta 1, which turns π/4
            // here, in the opposite sense to orbiting; orbiting turns π for the same drag.
            if (rotationPoint.X.Near(currentCamera.Location.X) && rotationPoint.Y.Near(currentCamera.Location.Y) && rotationPoint.Z.Near(currentCamera.Location.Z))
            {
                polar.X = Math.Max(MinAngle, Math.Min(polar.X - (delta.Y / 4 * MaxAngle), MaxAngle));
                polar.Y = polar.Y + (delta.X / 4 * MaxAngle);
            }
            else
            {
                polar.X = Math.Max(MinAngle, Math.Min(polar.X + (delta.Y * MaxAngle), MaxAngle));
                polar.Y = polar.Y - (delta.X * MaxAngle);
            }

            // Snapping needs Control alone; with Control plus another modifier nothing snaps.
            // Example: polar.X of 50° becomes round(50 / 22.5) × 22.5 = 45°.
            if(Keyboard.Modifiers == ModifierKeys.Control)
            {
                polar.X = Math.Round(polar.X / MaxAngle * 180 / AxisLockAngleX) * AxisLockAngleX / 180 * MaxAngle;
                polar.Y = Math.Round(polar.Y / MaxAngle * 180 / AxisLockAngleY) * AxisLockAngleY / 180 * MaxAngle;
            }

            var polarForUp = new Vector2(polar.X - Math.PI / 2, polar.Y);

            // Convert the angle to new direction and up vectors
            var newUp = polarForUp.SphericalToDirection();
            var newDirection = polar.SphericalToDirection();

            Vector3 horizontalComponent = newDirection.Cross(newUp);

            // The stored offsets are re-expressed in the new frame. In the turn case all three are
            // zero, so the location stays at the rotation point.
            currentCamera.Location = rotationPoint - newDirection * scaleForward - horizontalComponent * scaleRight - newUp * scaleUp;
            currentCamera.Direction = newDirection;
            currentCamera.Up = newUp;
        }

        protected Vector2 OriginalPosition { get; private set; }
    }
}
