/*
 * Holds a perspective or orthogonal camera and maps between world points and view pixels. Each
 * factory method fills the fields for one mode. WorldToView projects a world point into view
 * coordinates, and ViewToWorld builds the matching ray for a view position. ToNative flattens the
 * camera into the 14-double block the native picking calls read. Both mappings take the side
 * vector as direction crossed with up and put the view origin at the top left, with view Y growing
 * downwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Topology;
using Tekla.Common.Geometry.Primitives;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class InteropCamera
    {
        /// <summary>
        /// Chooses which fields the mappings use: view size and angle in perspective mode, the
        /// scale in orthogonal mode.
        /// </summary>
        bool isPerspective = false;
        Vector3 _location;
        UnitVector3 _direction;
        UnitVector3 _upVector;
        Vector2 _perspectiveViewSize;
        Angle _perspectiveViewAngle;
        /// <summary>
        /// World units per view pixel in orthogonal mode. It stays 0 in a perspective camera.
        /// </summary>
        double _orthogonalViewScale = 0;

        public static InteropCamera FromPerspective(Vector3 location, UnitVector3 direction, UnitVector3 upVector, Vector2 viewSize, Angle viewAngle)
        {
            InteropCamera cam = new InteropCamera();
            cam.isPerspective = true;
            cam._location = location;
            cam._direction = direction;
            cam._upVector = upVector;
            cam._perspectiveViewSize = viewSize;
            cam._perspectiveViewAngle = viewAngle;
            return cam;
        }
        /// <summary>
        /// The perspective size and angle keep their default values in a camera made here.
        /// </summary>
        public static InteropCamera FromOrthogonal(Vector3 location, UnitVector3 direction, UnitVector3 upVector, double viewScale)
        {
            InteropCamera cam = new InteropCamera();
            cam.isPerspective = false;
            cam._location = location;
            cam._direction = direction;
            cam._upVector = upVector;
            cam._orthogonalViewScale = viewScale;
            return cam;
        }

        public Vector2 WorldToView(Vector3 worldPosition, Vector2 viewSize)
        {
            UnitVector3 sideVector = _direction.UnitCross(_upVector);
            if (!isPerspective)
            {
                Vector3 diff = worldPosition - _location;
                // Example: an 800×600 view with scale 0.01, and a point 1 unit along the side
                // vector and 0.5 along up from the location. It maps to x = 400 + 100 = 500 and y
                // = 300 − 50 = 250.
                double _halfViewHeight = (double)viewSize.Y * 0.5;
                double viewPosX = (double)(diff.Dot(sideVector) / _orthogonalViewScale);
                return new Vector2((double)viewSize.X * 0.5 + viewPosX, _halfViewHeight - diff.Dot(_upVector) / _orthogonalViewScale);
            }

            double ratio;
            // Focal length in pixels, from the larger view dimension and half the view angle. A
            // width of 800, height of 600 and angle of 90° give 400 / tan 45° = 400.
            if (viewSize.Y > viewSize.X)
                ratio = (double)viewSize.Y * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);
            else
                ratio = (double)viewSize.X * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);

            Vector3 worldPositionNew = worldPosition - _location;

            double depthPosition = worldPositionNew.Dot(_direction);
            // Up is negated because view Y grows downwards.
            double verticalViewPosition = -worldPositionNew.Dot(_upVector);
            double horizontalViewPosition = worldPositionNew.Dot(sideVector);

            Vector2 viewPosition = new Vector2(horizontalViewPosition, verticalViewPosition);
            Vector2 halfViewSize = viewSize / 2d;

            // Offsets are scaled by ratio over depth along the direction. With ratio 400, a point
            // 10 ahead and 1 to the side lands 40 pixels right of centre.
            return viewPosition * ratio / depthPosition + halfViewSize;
        }

        /// <summary>
        /// Writes the camera as the native picker reads it: location, direction and up vector,
        /// then 1 for perspective or 0, the orthogonal scale, the view angle in radians and the
        /// perspective view size (14 doubles).
        /// </summary>
        internal unsafe void ToNative(double* camera)
        {
            camera[0] = _location.X; camera[1] = _location.Y; camera[2] = _location.Z;
            camera[3] = _direction.X; camera[4] = _direction.Y; camera[5] = _direction.Z;
            camera[6] = _upVector.X; camera[7] = _upVector.Y; camera[8] = _upVector.Z;
            // Fields of the other mode are written too, holding their defaults, so the native side
            // can read both layouts from one block.
            camera[9] = isPerspective ? 1 : 0;
            camera[10] = _orthogonalViewScale;
            camera[11] = _perspectiveViewAngle.Radians;
            camera[12] = _perspectiveViewSize.X; camera[13] = _perspectiveViewSize.Y;
        }

        public Ray3 ViewToWorld(Vector2 viewPosition, Vector2 viewSize)
        {
            UnitVector3 sideVector = _direction.UnitCross(_upVector);
            // Orthogonal rays all point along the camera direction. They start on the plane
            // through the location, offset by the inverse of the WorldToView mapping, so (500,
            // 250) in the example above starts 1 unit along side and 0.5 along up.
            if (!isPerspective)
            {
                Vector2 halfViewSize = viewSize / 2d;
                Vector2 diff = viewPosition - halfViewSize;
                Vector3 upepndicularPart = _upVector * diff.Y;
                Vector3 originalPosition = (sideVector * diff.X - upepndicularPart) * _orthogonalViewScale;
                Vector3 fromPosition = _location + originalPosition;
                Ray3 ray = new Ray3(fromPosition, _direction);
                return ray;
            }

            double ratio;
            // Same ratio as WorldToView, so the two mappings invert each other.
            if (viewSize.Y > viewSize.X)
                ratio = (double)viewSize.Y * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);
            else
                ratio = (double)viewSize.X * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);

            double horizontalViewPosition = viewPosition.X - viewSize.X * 0.5;
            double verticalViewPosition = -(viewPosition.Y - viewSize.Y * 0.5);

            Vector3 verticalPart = _upVector * verticalViewPosition;
            Vector3 horizontalPart = sideVector * horizontalViewPosition;

            // The direction scaled by the focal length plus the pixel offsets gives the ray
            // direction before normalising. The view centre gives the camera direction itself.
            Vector3 viewDirection = _direction * ratio + horizontalPart + verticalPart;
            UnitVector3 dir = viewDirection.GetNormalized();

            Ray3 viewRay = new Ray3(_location, dir);
            return viewRay;
        }
    }
}
