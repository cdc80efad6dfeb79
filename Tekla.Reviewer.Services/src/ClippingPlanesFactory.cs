/*
 * Builds four side clipping planes that enclose a rectangular screen region, for either a parallel
 * or a perspective camera. The region comes either as explicit min and max pixel corners or as a
 * square around the mouse, and the mouse overloads only expand that square and hand it to the
 * corner overloads. For parallel views, each corner is mapped to a world point, and each plane
 * passes through one corner with a normal across the view direction and the edge. For perspective
 * views, each corner becomes a unit ray from the camera, and each plane passes through the camera
 * with a normal across two adjacent rays.
 */
using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.Services
{
    /// <summary>
    /// Provides methods for creating dynamic clipping planes from either orthogonal (parallel) or perspective (pyramid) projections.
    /// </summary>
    internal static class ClippingPlanesFactory
    {
        public static IEnumerable<DynamicClippingPlane> CreateOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewSize, double cameraViewScale, Vector2 mousePos, double distance)
        {
            // For example, mousePos (100, 50) and distance 5 give minPos (95, 45) and maxPos (105,
            // 55), a square 10 pixels wide.
            var minPos = mousePos - new Vector2(distance, distance);
            var maxPos = mousePos + new Vector2(distance, distance);
            return CreateOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewSize, cameraViewScale, minPos, maxPos);
        }

        public static IEnumerable<DynamicClippingPlane> CreateOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewSize, double cameraViewScale, Vector2 minPos, Vector2 maxPos)
        {
            // a, b, c and d are the corners (min, min), (max, min), (min, max) and (max, max) in
            // view pixels.
            var a = ConvertViewToWorldPositionOrthogonal(cameraLocation, cameraDirection, cameraUpVector, new Vector2(minPos.X, minPos.Y), viewSize, cameraViewScale);
            var b = ConvertViewToWorldPositionOrthogonal(cameraLocation, cameraDirection, cameraUpVector, new Vector2(maxPos.X, minPos.Y), viewSize, cameraViewScale);
            var c = ConvertViewToWorldPositionOrthogonal(cameraLocation, cameraDirection, cameraUpVector, new Vector2(minPos.X, maxPos.Y), viewSize, cameraViewScale);
            var d = ConvertViewToWorldPositionOrthogonal(cameraLocation, cameraDirection, cameraUpVector, new Vector2(maxPos.X, maxPos.Y), viewSize, cameraViewScale);

            // Each plane joins two adjacent corners, and the argument order fixes the sign of its
            // cross-product normal, so swapping a pair flips which side the plane keeps.
            var planes = new List<DynamicClippingPlane>
                      {
                         CreatePlaneInOrthogonal(cameraDirection, b, a),
                         CreatePlaneInOrthogonal(cameraDirection, c, d),
                         CreatePlaneInOrthogonal(cameraDirection, d, b),
                         CreatePlaneInOrthogonal(cameraDirection, a, c),
                      };

            return planes;
        }

        public static IEnumerable<DynamicClippingPlane> CreatePerspective(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewSize, double cameraViewAngle, Vector2 mousePos, double distance)
        {
            var minPos = mousePos - new Vector2(distance, distance);
            var maxPos = mousePos + new Vector2(distance, distance);
            return CreatePerspective(cameraLocation, cameraDirection, cameraUpVector, viewSize, cameraViewAngle, minPos, maxPos);
        }

        public static IEnumerable<DynamicClippingPlane> CreatePerspective(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewSize, double cameraViewAngle, Vector2 minPos, Vector2 maxPos)
        {
            var topLeftDirection = ConvertWorldPositionToPerspectiveDirection(cameraDirection, cameraUpVector, minPos,                        viewSize, cameraViewAngle);
            var topRightDirection = ConvertWorldPositionToPerspectiveDirection(cameraDirection, cameraUpVector, new Vector2(maxPos.X, minPos.Y), viewSize, cameraViewAngle);
            var bottomLeftDirection = ConvertWorldPositionToPerspectiveDirection(cameraDirection, cameraUpVector, new Vector2(minPos.X, maxPos.Y), viewSize, cameraViewAngle);
            var bottomRightDirection = ConvertWorldPositionToPerspectiveDirection(cameraDirection, cameraUpVector, maxPos,                        viewSize, cameraViewAngle);

            // The corner pairs follow the same edge order and argument order as the parallel case,
            // so both projections give consistently oriented planes.
            var planes = new List<DynamicClippingPlane>
                      {
                         CreatePlaneInPerspective(cameraLocation, topRightDirection, topLeftDirection),
                         CreatePlaneInPerspective(cameraLocation, bottomLeftDirection, bottomRightDirection),
                         CreatePlaneInPerspective(cameraLocation, bottomRightDirection, topRightDirection),
                         CreatePlaneInPerspective(cameraLocation, topLeftDirection, bottomLeftDirection),
                      };

            return planes;
        }

        private static Vector3 ConvertViewToWorldPositionOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 mousePos, Vector2 viewSize, double viewScale)
        {
            // Calculate normalized i, j and k coordinates
            var kii = cameraDirection.Cross(cameraUpVector);
            var jii = cameraUpVector;

            // Calculate middle point of view
            var halfViewWidth = viewSize.X / 2;
            var halfViewHeight = viewSize.Y / 2;

            // Calculate direction
            var iDirection = kii * ((mousePos.X - halfViewWidth) * viewScale);
            var jDirection = jii * ((mousePos.Y - halfViewHeight) * viewScale);
            // Screen Y grows downward, so the vertical offset is subtracted. For viewSize (200,
            // 100), mousePos (150, 20) and viewScale 0.5, the point moves 25 along kii and 15
            // along the up vector.
            var direction = iDirection - jDirection;

            return cameraLocation + direction;
        }

        private static double DegreeToRadians(double degree)
        {
            // For example, 90 degrees gives PI / 2.
            return (degree / 180) * Math.PI;
        }

        private static UnitVector3 ConvertWorldPositionToPerspectiveDirection(UnitVector3 cameraDirection, UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize, double viewAngle)
        {
            // Get view width and height
            var viewWidth = Math.Max(1.0, viewSize.X);
            var viewHeight = Math.Max(1.0, viewSize.Y);

            // Calculate normalized i, j and k unit vectors
            var kii = cameraDirection.Cross(cameraUpVector);
            var jii = cameraUpVector;

            double viewAngleRadians;

            // Calculate the view angle based on the best fit
            if (viewHeight > viewWidth)
            {
                var viewAngleHalfedTangent = Math.Tan(DegreeToRadians(viewAngle / 2));
                viewAngleRadians = 2 * Math.Atan(viewAngleHalfedTangent * (viewWidth / viewHeight));
            }
            else
            {
                viewAngleRadians = DegreeToRadians(viewAngle);
            }

            // Calculate pixel offsets from the view center
            var cii = viewPosition.X - viewWidth / 2;
            // Negated because screen Y grows downward while the up vector points up.
            var cjj = -(viewPosition.Y - viewHeight / 2);

            // Calculate unit vector towards mouse position
            var viewAngleHalfTangent = Math.Tan(viewAngleRadians / 2);              // Tan(1/2*ViewAngle)
            // This is the distance to an image plane, in pixels, at which half the view width
            // spans half the angle; width 200 and a 90 degree angle give 100 / tan(45°) = 100.
            var mouseViewDistance = viewWidth / 2 / viewAngleHalfTangent;           // Distance q = width/2/Tan(1/2*viewAngle)
            var mounseViewWorldVector = cameraDirection * mouseViewDistance + kii * cii + jii * cjj;  // Vector towards the mouse position
            var worldMouseDirection = mounseViewWorldVector.GetNormalized();
            
            return worldMouseDirection;
        }

        private static DynamicClippingPlane CreatePlaneInPerspective(Vector3 location, UnitVector3 direction1, UnitVector3 direction2)
        {
            // Both rays start at the camera location, so the plane through that location contains
            // both, and their normalized cross product is its normal.
            var normal = direction1.UnitCross(direction2);
            return new DynamicClippingPlane(location, normal);
        }

        private static DynamicClippingPlane CreatePlaneInOrthogonal(UnitVector3 direction, Vector3 location1, Vector3 location2)
        {
            // The normal is perpendicular to both the view direction and the edge, so the plane
            // runs along the line of sight through the edge between the two corners.
            var normal = direction.UnitCross((location2 - location1).GetNormalized());
            return new DynamicClippingPlane(location1, normal);
        }
    }
}
