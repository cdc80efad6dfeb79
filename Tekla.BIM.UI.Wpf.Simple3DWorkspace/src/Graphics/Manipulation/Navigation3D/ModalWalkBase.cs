/*
 * Walks or flies the camera from a drag, and also holds the single-finger touch class that drives
 * it. Initialize copies the camera, records the start direction and a movement scale, and in
 * perspective decides whether to hold the eye at a fixed height above the ground. Walk yaws by the
 * total horizontal drag and moves by the vertical drag since the last call. It then snaps height
 * and corrects pitch on stairs before applying the result through ChangeCamera. In parallel
 * projection the vertical drag zooms instead.
 */
using System;
using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
    public abstract class ModalWalkBase : ModalBehavior
    {
        private const double MinAngle = 0;
        private const double MaxAngle = Math.PI;
        private const double MaxAngleFromZAllowed = Math.PI / 36;

        private const double ZoomFactor = 1.015;

        private Vector2 originalMousePosition;
        private Vector2 previousMousePosition;

        private UnitVector3 originalDirection;
        private UnitVector3 originalUp;

        private double scale;
        /// <summary>
        /// This is the eye height above the ground that walking keeps. Zero means it is taken from
        /// the first ground found less than 1500 below.
        /// </summary>
        private double walkHeight = 1500;
        private bool limitToWalking;
        private readonly Vector3 worldUp = new Vector3(0.0, 0.0, 1.0);

        private Vector3 fromCameraToPoint;

        protected ModalWalkBase(IWorkspace workspace, Vector2 position)
        {
            Initialize(workspace, position);
        }
        
        public void Initialize(IWorkspace workspace, Vector2 position)
        {
            originalMousePosition = position;
            previousMousePosition = position;

            Camera = new Camera(workspace.Camera);
            OriginalLocation = Camera.Location;

            originalDirection = Camera.Direction;
            originalUp = Camera.Up;
            var manipulationPoint = workspace.Manipulator.GeometryOnMiddlePoint;

            if (Camera.ProjectionType == ProjectionType.Parallel)
            {
                // Parallel projection ends setup here, so walkHeight and limitToWalking keep their
                // earlier values and the ground checks below never run.
                fromCameraToPoint = workspace.Manipulator.ViewToWorld(position).Origin - workspace.Camera.Location;
                scale = Camera.ViewScale;
                return;
            }
            else
            {
                var distance = 10000.0;
                var viewSize = workspace.Manipulator.ViewSize;
                if (manipulationPoint != null)
                {
                    var fromCameraToWorldPoint = workspace.Camera.Location - manipulationPoint.Point;
                    distance = fromCameraToWorldPoint.Length;
                }
                // The scale is twice the world size of one pixel at the picked depth, with a
                // minimum of 3. Example: a 60° view, distance 10000 and a 1000-pixel longest side
                // give about 23.1.
                scale = Math.Tan(Camera.ViewAngle.ToRadians() / 2) * distance / (Math.Max(viewSize.X, viewSize.Y) / 2) * 2.0;
                if (scale < 3.0)
                    scale = 3.0;
            }

            var geometryPoint = workspace.Manipulator.GeometryUnderCamera;

            // Walking mode applies only when ground lies less than 2000 below the eye. Otherwise
            // the camera flies freely with a zero height.
            if (geometryPoint == null || (Camera.Location.Z - geometryPoint.Point.Z) >= 2000)
            {
                walkHeight = 0.0;
                limitToWalking = false;
            }
            else
            {
                walkHeight = Camera.Location.Z - geometryPoint.Point.Z;
                limitToWalking = true;
            }
        }

        public void Walk(IWorkspace workspace, Vector2 position)
        {
            var fromOriginalToCurrent = position - originalMousePosition;
            var fromPreviousToCurrent = position - previousMousePosition;
            previousMousePosition = position;

            // Direction is rebuilt from the original each call, so yaw follows the total
            // horizontal offset at 16 pixels per degree. Example: 160 pixels right changes polar.Y
            // by -10°. Pitch is kept, only clamped to 0..π.
            var polar = originalDirection.DirectionToSpherical(originalUp);
            polar.X = Math.Max(MinAngle, Math.Min(polar.X - MinAngle, MaxAngle));
            polar.Y = polar.Y + -fromOriginalToCurrent.X / 16 / 180 * MaxAngle;

            var polarForUp = new Vector2(polar.X - Math.PI / 2, polar.Y);

            // Convert the angle to new direction and up vectors
            var newUp = polarForUp.SphericalToDirection();
            var newDirection = polar.SphericalToDirection();

            Camera.Direction = newDirection;
            Camera.Up = newUp;


            if (Camera.ProjectionType == ProjectionType.Perspective)
            {
                var xyDirection = Camera.Direction;
                // In walking mode Z is dropped so movement stays horizontal. The vector is not
                // normalized, so a steeper view moves less.
                var xyOffset = new Vector3(xyDirection.X, Camera.Direction.Y, limitToWalking ? 0 : Camera.Direction.Z);
                var moveToPosition = workspace.Camera.Location + xyOffset * -fromPreviousToCurrent.Y * scale;
                if (limitToWalking)
                {
                    // Walking uses a fixed 30 per pixel of vertical drag since the last call.
                    // Example: a -10 pixel Y step moves 300 times the horizontal view vector.
                    moveToPosition = workspace.Camera.Location + xyOffset * -fromPreviousToCurrent.Y * 30;
                    // This is queried before the workspace camera is updated, so it is the ground
                    // under the previous location.
                    var geometryPoint = workspace.Manipulator.GeometryUnderCamera;
                    if (geometryPoint != null)
                    {
                        var terrainHeightAtPoint = moveToPosition.Z - geometryPoint.Point.Z;
                    
                        if (walkHeight.Near(0.0))
                        {
                            if ((Camera.Location.Z - geometryPoint.Point.Z) < 1500)
                                walkHeight = Camera.Location.Z - geometryPoint.Point.Z;
                        }
                        // Z snaps only when the target height is within 500 of walkHeight and the
                        // normal is not perpendicular to world up within π/36 (5°). Larger drops
                        // and such faces leave Z as moved.
                        if (Math.Abs(terrainHeightAtPoint- walkHeight) < 500)
                        {
                            if (geometryPoint.Normal != null && !geometryPoint.Normal.Value.IsPerpendicular(worldUp, MaxAngleFromZAllowed))
                                moveToPosition.Z = geometryPoint.Point.Z + walkHeight;
                        }
                    }


                }
                Camera.Location = moveToPosition;
                if (limitToWalking)
                {
                    CheckForStairs(workspace, Camera, moveToPosition);
                }
            }
            else
            {
                // Zoom is exponential. Example: a 10-pixel step gives 1.015^10 ≈ 1.16, which
                // enlarges ViewScale by that factor (floored at 0.01) and shifts the location by
                // -0.16 times the start offset, keeping that point fixed on screen.
                var scaleChange = Math.Pow(ZoomFactor, fromPreviousToCurrent.Y);
                Camera.ViewScale = Math.Max(0.01, Camera.ViewScale * scaleChange);
                Camera.Location = Camera.Location + fromCameraToPoint * (1 - scaleChange);
            }

            ChangeCamera(workspace, Camera);

            MouseCursor = fromOriginalToCurrent.Y < 0.0 ? MouseCursors.ZoomInCursor : MouseCursors.ZoomOutCursor;
        }

        /// <summary>
        /// Copies the Camera property, not the camera argument, into the workspace. Being virtual,
        /// subclasses can change how the result is applied.
        /// </summary>
        public virtual void ChangeCamera(IWorkspace workspace, ICamera camera)
        {
            workspace.Camera.CopyFrom(Camera);
        }

        private void CheckForStairs(IWorkspace workspace, Camera camera, Vector3 newLocation)
        {
            var direction = camera.Direction;
            // The probe starts ahead of the camera, at 900 times the direction's X and Y, and 1200
            // above it, and casts straight down.
            var offsetToCast = new Vector3(direction.X * 900, camera.Direction.Y * 900, 1200);
            var startLocation = camera.Location + offsetToCast;

            var rayCast = new Camera(camera);
            rayCast.Location = startLocation;
            rayCast.Direction = new UnitVector3(0.0, 0.0, -1);
            rayCast.Up = new UnitVector3(0.0, 1.0, 0.0);

            var geometryPoint = workspace.Manipulator.PickGeometry(rayCast);
            if (geometryPoint == null)
                return;
            // Foot level (eye Z minus walkHeight) minus the ground ahead. A magnitude between 50
            // and 1200 counts as a step.
            var difference = camera.Location.Z - walkHeight - geometryPoint.Point.Z;
            bool isFacingStairs = Math.Abs(difference) > 50 && Math.Abs(difference) < 1200;
            if (isFacingStairs && geometryPoint.Normal != null && !geometryPoint.Normal.Value.IsPerpendicular(worldUp, MaxAngleFromZAllowed))
            {
                //The stairs
                var direct = geometryPoint.Point - new Vector3(camera.Location.X, camera.Location.Y, camera.Location.Z - walkHeight);
                var direction1 = direct.GetNormalized();
                var dot = Math.Acos(direction1.Dot(Camera.Direction));
                if (dot > Math.PI / 36)
                    Pitch(Math.Acos(direction1.Dot(new Vector3(direction1.X, direction1.Y, 0))) * 0.8 * Math.Sign(difference), Camera.Direction, Camera.Up, Camera.Right);
                return;
            }
            if (geometryPoint.Normal == null || geometryPoint.Normal.Value.IsPerpendicular(worldUp, MaxAngleFromZAllowed))
            {
                return;
            }

            var xyDirection = new Vector3(Camera.Direction.X, Camera.Direction.Y, 0).GetNormalized();
            var angle = Math.Acos(xyDirection.Dot(Camera.Direction));
            // On a non-step surface ahead, any elevation over 5° is pitched by that angle, signed
            // by Direction.Z.
            if (angle > Math.PI / 36)
                Pitch(angle * (Math.Sign(Camera.Direction.Z)), Camera.Direction, Camera.Up, Camera.Right);
        }

        private void Pitch(double angle, Vector3 direction, Vector3 up, Vector3 right)
        {
            var rotatedUp = up.RotateAroundVector(right, -angle);
            var newDirection = direction.RotateAroundVector(right, -angle);
            var xyDirection = new Vector3(newDirection.X, newDirection.Y, 0.0).GetNormalized();
            var ang = Math.Acos(xyDirection.Dot(newDirection));
            // A rotation that would leave the view 45° or more from horizontal is dropped whole,
            // so direction and up stay unchanged.
            var tooClose = ang >= Math.PI / 4;
            if (!tooClose)
            {
                Camera.Direction = newDirection.GetNormalized();
                Camera.Up = rotatedUp.GetNormalized();
            }
        }

        protected Camera Camera { get; set; }
        protected Vector3 OriginalLocation { get; set; }
    }
}


namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System;

    /// <summary>
    /// Walks from a single-finger drag. The processor that detected the drag is shared, and its
    /// Origin becomes the walk's start.
    /// </summary>
    internal class ModalSingleFingerWalk : ModalWalkBase
    {
        private readonly ManipulationProcessor processor;

        public ModalSingleFingerWalk(IWorkspace workspace, ManipulationProcessor processor)
            : base(workspace, processor.Origin.AsVector2(workspace.Manipulator.Visual))
        {
            this.processor = processor;
            // Applies the drag accumulated before this behavior was created.
            Walk(workspace, this.processor.CurrentOrigin.AsVector2(workspace.Manipulator.Visual));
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
                Walk(workspace, processor.CurrentOrigin.AsVector2(workspace.Manipulator.Visual));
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
