/*
 * Helpers for the geometry types: vector checks and interpolation, points along a ray, the nearest
 * point of a line to a ray, and conversion between an affine transform (three axes, an origin and
 * one uniform scale) and a 4x4 matrix. The Set* helpers leave the given transform untouched and
 * build a new one from its parts with one part replaced. AsMatrix4 writes each axis into a column
 * and the origin into the fourth column. AsAffineTransform3 reads the same layout back.
 * Vector3.Transform multiplies a column vector with w = 1 by that matrix, so the origin column
 * moves the point.
 */
using System;

namespace Tekla.Common.Geometry
{
    public static class Extensions
    {
        public static bool IsNaN( this Vector3 vector )
        {
            return Double.IsNaN( vector.X ) || Double.IsNaN( vector.Y ) || Double.IsNaN( vector.Z );
        }

        /// <summary>
        /// Amount is not clamped: 0 gives source, 1 gives target, and values outside that range
        /// extrapolate; from (0,0,0) to (4,0,0) with amount 0.25 the result is (1,0,0).
        /// </summary>
        public static Vector3 Lerp( this Vector3 source, Vector3 target, double amount )
        {
            return ( source * ( 1.0 - amount ) ) + ( target * amount );
        }

        /// <summary>
        /// The blend is returned as a plain Vector3 and is not renormalized, so it is shorter than
        /// unit length between differing directions; (1,0,0) and (-1,0,0) at 0.5 give (0,0,0).
        /// </summary>
        public static Vector3 Lerp( this UnitVector3 source, UnitVector3 target, double amount )
        {
            return ( source * ( 1.0 - amount ) ) + ( target * amount );
        }

        /// <summary>
        /// A negative distance gives a point behind the ray origin.
        /// </summary>
        public static Vector3 GetPointAt( this Ray3 ray, double distance )
        {
            return ray.Origin + ray.Direction * distance;
        }

        /// <summary>
        /// The point of the line nearest to the ray. When the directions are parallel, or the
        /// nearest point of the ray would lie behind its origin, the point nearest to the origin.
        /// </summary>
        public static Vector3 ClosestPointTo( this Line3 line, Ray3 ray )
        {
            var w = line.Origin - ray.Origin;
            // With unit directions, b is the cosine between the line and the ray; d and e project
            // the origin offset onto each direction.
            double b = line.Direction.Dot( ray.Direction ), d = line.Direction.Dot( w ), e = ray.Direction.Dot( w );
            double denominator = 1.0 - ( b * b );
            // s is the line parameter; 1 - b² reaches zero for parallel directions, and -d is the
            // foot of the ray origin on the line. Example: line through (0,0,0) along (1,0,0), ray
            // from (3,0,5) along (0,0,-1): b = 0, d = -3, e = 5, s = 3, giving (3,0,0).
            double s = denominator > 1e-12 ? ( ( b * e ) - d ) / denominator : -d;
            // e + s*b is the parameter of the matching point on the ray; a negative value puts
            // that point behind the ray origin.
            if ( e + ( s * b ) < 0 )
            {
                s = -d;
            }

            return line.Origin + ( line.Direction * s );
        }

        public static AffineTransform3 SetRotation( this AffineTransform3 transform, Vector3 axisX, Vector3 axisY, Vector3 axisZ )
        {
            // The axes are normalized but not made orthogonal; origin and scale are carried over.
            return new AffineTransform3( axisX.GetNormalized(), axisY.GetNormalized(), axisZ.GetNormalized(), transform.Origin, transform.Scale );
        }

        public static AffineTransform3 SetOrigin( this AffineTransform3 transform, Vector3 origin )
        {
            return new AffineTransform3( transform.AxisX, transform.AxisY, transform.AxisZ, origin, transform.Scale );
        }

        public static AffineTransform3 SetScale( this AffineTransform3 transform, double scale )
        {
            return new AffineTransform3( transform.AxisX, transform.AxisY, transform.AxisZ, transform.Origin, scale );
        }

        /// <summary>
        /// All eight corner points are transformed, then the smallest and largest of each
        /// coordinate form the result, so it encloses the rotated box.
        /// </summary>
        public static AxisAlignedBox3 Transform( this AxisAlignedBox3 boundingBox, AffineTransform3 transform )
        {
            var rotation = new Matrix3( ( Vector3 )transform.AxisX, ( Vector3 )transform.AxisY, ( Vector3 )transform.AxisZ );
            // Double.MinValue is the most negative double, so the first corner replaces both seeds
            // of each pair.
            double minX = Double.MaxValue, maxX = Double.MinValue, minY = Double.MaxValue, maxY = Double.MinValue, minZ = Double.MaxValue, maxZ = Double.MinValue;
            for( var i = 0; i < 8; i++ )
            {
                // The low three bits of i pick min or max per axis; i = 5 (binary 101) gives
                // Max.X, Min.Y, Max.Z.
                var corner = new Vector3( ( i & 1 ) == 0 ? boundingBox.Min.X : boundingBox.Max.X, ( i & 2 ) == 0 ? boundingBox.Min.Y : boundingBox.Max.Y, ( i & 4 ) == 0 ? boundingBox.Min.Z : boundingBox.Max.Z );
                // Rotation first, then scale, then translation, the same order that AsMatrix4
                // encodes.
                var point = ( rotation * corner * transform.Scale ) + transform.Origin;
                minX = Math.Min( minX, point.X );
                maxX = Math.Max( maxX, point.X );
                minY = Math.Min( minY, point.Y );
                maxY = Math.Max( maxY, point.Y );
                minZ = Math.Min( minZ, point.Z );
                maxZ = Math.Max( maxZ, point.Z );
            }
            return new AxisAlignedBox3( minX, maxX, minY, maxY, minZ, maxZ );
        }

        public static Matrix4 AsMatrix4( this AffineTransform3 affine )
        {
            var matrix = Matrix4.Identity;
            matrix[ 0, 0 ] = affine.AxisX.X;
            matrix[ 1, 0 ] = affine.AxisX.Y;
            matrix[ 2, 0 ] = affine.AxisX.Z;
            matrix[ 0, 1 ] = affine.AxisY.X;
            matrix[ 1, 1 ] = affine.AxisY.Y;
            matrix[ 2, 1 ] = affine.AxisY.Z;
            matrix[ 0, 2 ] = affine.AxisZ.X;
            matrix[ 1, 2 ] = affine.AxisZ.Y;
            matrix[ 2, 2 ] = affine.AxisZ.Z;
            // Scale is applied before the origin is written, so the translation column stays
            // unscaled. The bottom-right entry is restored to 1 after the multiply.
            matrix *= affine.Scale;
            matrix[ 3, 3 ] = 1.0;
            matrix[ 0, 3 ] = affine.Origin.X;
            matrix[ 1, 3 ] = affine.Origin.Y;
            matrix[ 2, 3 ] = affine.Origin.Z;
            return matrix;
        }

        public static AffineTransform3 AsAffineTransform3( this Matrix4 matrix )
        {
            var axisX = new Vector3( matrix[ 0, 0 ], matrix[ 1, 0 ], matrix[ 2, 0 ] );
            var axisY = new Vector3( matrix[ 0, 1 ], matrix[ 1, 1 ], matrix[ 2, 1 ] );
            var axisZ = new Vector3( matrix[ 0, 2 ], matrix[ 1, 2 ], matrix[ 2, 2 ] );
            var origin = new Vector3( matrix[ 0, 3 ], matrix[ 1, 3 ], matrix[ 2, 3 ] );
            // The scale is taken from the length of the first column only, so a uniform scale is
            // assumed; a column of (2,0,0) yields axis (1,0,0) and scale 2. The fourth row is not
            // read.
            return new AffineTransform3( axisX.GetNormalized(), axisY.GetNormalized(), axisZ.GetNormalized(), origin, axisX.Length );
        }

        public static Vector3 AsVector3( this Vector4 v )
        {
            return new Vector3( v.X, v.Y, v.Z );
        }

        public static Vector4 AsVector4( this Vector3 v )
        {
            return new Vector4( v.X, v.Y, v.Z, 1.0 );
        }

        public static Vector3 Transform( this Vector3 vector, Matrix4 matrix )
        {
            // w = 1 lets the fourth column translate the point; the w of the product is dropped
            // without division.
            return ( matrix * vector.AsVector4() ).AsVector3();
        }

        public static Segment3 Transform( this Segment3 segment, Matrix4 matrix )
        {
            // Both ends go through the same matrix, so their order is kept.
            return new Segment3( segment.NegativeEnd.Transform( matrix ), segment.PositiveEnd.Transform( matrix ) );
        }
    }
}
