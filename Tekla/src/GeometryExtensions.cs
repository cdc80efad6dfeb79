namespace Tekla
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using Tekla.Common.Geometry;

    /// <summary>
    /// Provides various (extension) methods useful for Geometry operations.
    /// </summary>
    public static class GeometryExtensions
    {
        #region AxisAlignedBox3 Methods

        /// <summary>
        /// Merges this box with another box.
        /// </summary>
        /// <param name="given">The box to merge.</param>
        /// <param name="other">The other box to merge with.</param>
        /// <returns>The <paramref name="other"/> box when this box has no positive extent; otherwise the merged box.</returns>
        public static AxisAlignedBox3 MergeWith(this AxisAlignedBox3 given, AxisAlignedBox3 other)
        {
            // The box counts as empty only when none of the three extents is positive, and a NaN
            // extent also counts as not positive. An empty box is dropped, so merging it with
            // (0,0,0)-(1,1,1) gives exactly that other box.
            if (!(given.ExtentX > 0.0) && !(given.ExtentY > 0.0) && !(given.ExtentZ > 0.0))
            {
                return other;
            }

            return AxisAlignedBoxExtensionMethods.CreateMergedWith(given, other);
        }

        /// <summary>
        /// Calculates the volume of this box.
        /// </summary>
        /// <param name="given">The box.</param>
        /// <returns>The volume of the box.</returns>
        public static double Volume(this AxisAlignedBox3 given)
        {
            // The absolute value keeps the volume positive when an odd number of axes have max
            // below min; for example, extents of -2, 3 and 4 give 24.
            return Math.Abs((given.MaxX - given.MinX) * (given.MaxY - given.MinY) * (given.MaxZ - given.MinZ));
        }

        /// <summary>
        /// Determines whether this box is valid.
        /// </summary>
        /// <param name="given">The box to check.</param>
        /// <returns><see langword="true"/> when the maximum x is not less than the minimum x.</returns>
        public static bool IsValid(this AxisAlignedBox3 given)
        {
            // Only the x axis is checked, so a box whose y or z range is inverted still counts as
            // valid.
            return given.MaxX >= given.MinX;
        }
        #endregion

        #region Vector Methods

        #region Inverted Methods

        /// <summary>
        /// Returns the unit vector pointing in the opposite direction.
        /// </summary>
        /// <param name="given">The unit vector to invert.</param>
        /// <returns>The inverted unit vector.</returns>
        public static UnitVector2 Inverted(this UnitVector2 given)
        {
            // Renormalizing after the negation guards against the multiplication producing a plain
            // vector whose length drifts from one.
            return (-1.0 * given).GetNormalized();
        }

        /// <summary>
        /// Returns the unit vector pointing in the opposite direction.
        /// </summary>
        /// <param name="given">The unit vector to invert.</param>
        /// <returns>The inverted unit vector.</returns>
        public static UnitVector3 Inverted(this UnitVector3 given)
        {
            return (-1.0 * given).GetNormalized();
        }
        #endregion

        #region IsParallel Methods

        /// <summary>
        /// Calculates if this vector <paramref name="given"/> is parallel with another vector <paramref name="other"/>.
        /// </summary>
        /// <param name="given">The vector, which is being tested.</param>
        /// <param name="other">The other vector to test.</param>
        /// <returns><see langword="true"/> when this vector is parallel with other.</returns>
        /// <remarks>
        /// <para>
        /// Calculates whether the vector is parallel, <see langword="anti-parallel"/> or <see langword="perpendicular"/> with other vector <paramref name="other"/>.
        /// <see langword="Parallel"/> and <see langword="anti-parallel"/> vectors are also occasionally
        /// referred to as <see langword="collinear"/>.
        /// </para>
        /// <para>
        /// The fact that a vector is parallel to another can also be used to determine the direction
        /// of another vector compared to the current vector. If it is parallel then the other vector is in
        /// the same direction as this vector, if it is anti-parallel then the other vector is in the
        /// opposite direction to this vector.
        /// </para>
        /// </remarks>
        public static bool IsParallel(this Vector3 given, Vector3 other)
        {
            // The vectors are parallel or anti-parallel exactly when |a·b| equals |a||b|. The
            // tolerance is relative: the two may differ by 1e-8 of |a||b|, the cosine tolerance
            // that measurements use for parallel edges, so rounded results pass. A zero vector
            // gives 0 on both sides and counts as parallel with anything.
            return Math.Abs(Math.Abs(given.Dot(other)) - (given.Length * other.Length)) <= 1.0e-8 * given.Length * other.Length;
        }

        /// <summary>
        /// Calculates if this vector <paramref name="given"/> is parallel with another vector <paramref name="other"/>.
        /// </summary>
        /// <param name="given">The vector, which is being tested.</param>
        /// <param name="other">The other vector to test.</param>
        /// <returns><see langword="true"/> when this vector is parallel with other.</returns>
        /// <remarks>
        /// <para>
        /// Calculates whether the vector is parallel, <see langword="anti-parallel"/> or <see langword="perpendicular"/> with other vector <paramref name="other"/>.
        /// <see langword="Parallel"/> and <see langword="anti-parallel"/> vectors are also occasionally
        /// referred to as <see langword="collinear"/>.
        /// </para>
        /// <para>
        /// The fact that a vector is parallel to another can also be used to determine the direction
        /// of another vector compared to the current vector. If it is parallel then the other vector is in
        /// the same direction as this vector, if it is anti-parallel then the other vector is in the
        /// opposite direction to this vector.
        /// </para>
        /// </remarks>
        public static bool IsParallel(this UnitVector3 given, UnitVector3 other)
        {
            // Parallel or anti-parallel unit vectors have |a·b| = 1; the same tolerance as for
            // plain vectors lets directions that differ only by rounding pass.
            return Math.Abs(Math.Abs(given.Dot(other)) - 1.0) <= 1.0e-8;
        }

        /// <summary>
        /// Calculates if a vector <paramref name="vector3"/> is parallel with a unit vector <paramref name="unitVector3"/>.
        /// </summary>
        /// <param name="vector3">The vector, which is being tested.</param>
        /// <param name="unitVector3">The unit vector to test.</param>
        /// <returns><see langword="true"/> when the vector is parallel with this unit vector.</returns>
        /// <remarks>
        /// <para>
        /// Calculates whether the vector is parallel, <see langword="anti-parallel"/> or <see langword="perpendicular"/> with other vector <paramref name="unitVector3"/>.
        /// <see langword="Parallel"/> and <see langword="anti-parallel"/> vectors are also occasionally
        /// referred to as <see langword="collinear"/>.
        /// </para>
        /// </remarks>
        public static bool IsParallel(this Vector3 vector3, UnitVector3 unitVector3)
        {
            UnitVector3 normalized;
            // A zero-length vector cannot be normalized, so it is never reported as parallel here.
            return vector3.TryGetNormalized(out normalized) && normalized.IsParallel(unitVector3);
        }

        /// <summary>
        /// Calculates if a unit vector <paramref name="unitVector3"/> is parallel with a vector <paramref name="vector3"/>.
        /// </summary>
        /// <param name="unitVector3">The unit vector, which is being tested.</param>
        /// <param name="vector3">The vector to test.</param>
        /// <returns><see langword="true"/> when the unit vector is parallel with this vector.</returns>
        /// <remarks>
        /// <para>
        /// Calculates whether the vector is parallel, <see langword="anti-parallel"/> or <see langword="perpendicular"/> with other vector <paramref name="vector3"/>.
        /// <see langword="Parallel"/> and <see langword="anti-parallel"/> vectors are also occasionally
        /// referred to as <see langword="collinear"/>.
        /// </para>
        /// <para>
        /// The fact that a vector is parallel to another can also be used to determine the direction
        /// of another vector compared to the current vector. If it is parallel then the other vector is in
        /// the same direction as this vector, if it is anti-parallel then the other vector is in the
        /// opposite direction to this vector.
        /// </para>
        /// </remarks>
        public static bool IsParallel(this UnitVector3 unitVector3, Vector3 vector3)
        {
            return vector3.IsParallel(unitVector3);
        }
        #endregion

        #region IsPerpendicular methods

        /// <summary>
        /// Calculates if this unit vector <paramref name="vector"/> is perpendicular with another vector <paramref name="other"/>.
        /// </summary>
        /// <param name="vector">The unit vector, which is tested.</param>
        /// <param name="other">The other vector, which is tested.</param>
        /// <param name="tolerance">The angle tolerance to use.</param>
        /// <returns><see langword="true"/> when the unit vector is perpendicular with this vector.</returns>
        public static bool IsPerpendicular(this UnitVector3 vector, Vector3 other, double tolerance)
        {
            return IsPerpendicular((Vector3)vector, other, tolerance);
        }

        /// <summary>
        /// Calculates if this vector <paramref name="vector"/> is perpendicular with another vector <paramref name="other"/>.
        /// </summary>
        /// <param name="vector">The vector, which is tested.</param>
        /// <param name="other">The other vector, which is tested.</param>
        /// <param name="tolerance">The angle tolerance to use.</param>
        /// <returns><see langword="true"/> when the vector is perpendicular with this vector.</returns>
        public static bool IsPerpendicular(this Vector3 vector, Vector3 other, double tolerance)
        {
            // The dot product is divided by the length of other, so the cosine does not depend on
            // its length. A cosine slightly outside [-1, 1] makes Acos return NaN, and the result
            // is then false.
            UnitVector3 normalized = vector.GetNormalized();
            double cosine = normalized.Dot(other) / other.Length;
            // The test passes when the angle lies strictly inside pi/2 ± tolerance; for example, a
            // tolerance of 0.01 accepts angles between 1.5608 and 1.5808 radians.
            if (Math.Acos(cosine) < (Math.PI / 2) + tolerance
                && Math.Acos(cosine) > (Math.PI / 2) - tolerance)
            {
                return true;
            }

            return false;
        }
        #endregion
        #endregion

        #region Segment3 Methods

        #region IsParallel Methods

        /// <summary>
        /// Determines if this segment is parallel with the other.
        /// </summary>
        /// <param name="given">The segment to check.</param>
        /// <param name="other">The other segment to check against.</param>
        /// <returns><see langword="true"/> when the directions of the segments are parallel; otherwise <see langword="false"/>.</returns>
        public static bool IsParallel(this Segment3 given, Segment3 other)
        {
            return IsParallel(given.Direction, other.Direction);
        }
        #endregion

        #region IsInLine Methods

        /// <summary>
        /// Determines if this segment is in line with the other.
        /// </summary>
        /// <param name="given">The segment to check.</param>
        /// <param name="other">The other segment to check agains.</param>
        /// <returns><see langword="true"/> when the two segments are in line; otherwise <see langword="false"/>.</returns>
        /// <remarks>
        /// A segment is considered to be in line if it falls partly or completely in another
        /// segment. Parts of the other segment can fall outside the given segment.
        /// </remarks>
        public static bool IsInLine(this Segment3 given, Segment3 other)
        {
            // The segments are in line when their directions are parallel and the vector between
            // their origins is also parallel to the line. If the origins coincide, that vector is
            // zero, and the Vector3 overload accepts a zero vector.
            return given.Equals(other)
                || (IsParallel(given, other) && IsParallel((Vector3)given.Direction, given.Origin - other.Origin));
        }
        #endregion

        #region ClosestPoint Methods

        /// <summary>
        /// Returns the point on this segment which is closest to the other segment.
        /// </summary>
        /// <param name="segment3">The segment to check against the other segment.</param>
        /// <param name="other">The other segment to check agains.</param>
        /// <returns>This segments closest point.</returns>
        /// <remarks>
        /// If the segments are perpendicular the closest point on this segment will always
        /// be one of the ends of the segment.
        /// </remarks>
        public static Vector3 ClosestPoint(this Segment3 segment3, Segment3 other)
        {
            Vector3 thisPoint;
            Vector3 otherPoint;

            segment3.ClosestPoints(other, out thisPoint, out otherPoint);

            return thisPoint;
        }

        /// <summary>
        /// Calculates the closest point on this segment to the other segment, and the closest point on the other segment to this segment.
        /// </summary>
        /// <param name="segment3">This segment.</param>
        /// <param name="other">The other segment.</param>
        /// <param name="pointThis">The closest point on this segment.</param>
        /// <param name="pointOther">The closest point on the other segment.</param>
        /// <returns>The shortest distance between the segments.</returns>
        public static double ClosestPoints(this Segment3 segment3, Segment3 other, out Vector3 pointThis, out Vector3 pointOther)
        {
            // This is the parametric form P(s) = P0 + s·u and Q(t) = Q0 + t·v, with s and t
            // clamped to [0, 1]. The fractions sN/sD and tN/tD are clamped separately so that each
            // can move to an end of its segment.
            var u = segment3.PositiveEnd - segment3.NegativeEnd;
            var v = other.PositiveEnd - other.NegativeEnd;
            var w = segment3.NegativeEnd - other.NegativeEnd;

            var a = u.Dot(u);
            var b = u.Dot(v);
            var c = v.Dot(v);
            var d = u.Dot(w);
            var e = v.Dot(w);
            // dA equals |u|²|v|² − (u·v)², which is zero for parallel segments. In that case s is
            // fixed at 0 and t is solved against the negative end.
            var dA = (a * c) - (b * b);

            double sD;
            double sN = sD = dA;
            double tD;
            double tN = tD = dA;

            if (dA < double.Epsilon)
            {
                sN = 0.0;
                sD = 1.0;
                tN = e;
                tD = c;
            }
            else
            {
                sN = (b * e) - (c * d);
                tN = (a * e) - (b * d);
                // An s outside [0, 1] is clamped to that end of this segment, and t is then
                // recomputed for that end.
                if (sN < 0.0)
                {
                    sN = 0.0;
                    tN = e;
                    tD = c;
                }
                else if (sN > sD)
                {
                    sN = sD;
                    tN = e + b;
                    tD = c;
                }
            }

            // When t is clamped to 0 or 1, s is recomputed for the fixed point on the other
            // segment and clamped again to [0, 1].
            if (tN < 0.0)
            {
                tN = 0.0;

                if (-d < 0.0)
                {
                    sN = 0.0;
                }
                else if (-d > a)
                {
                    sN = sD;
                }
                else
                {
                    sN = -d;
                    sD = a;
                }
            }
            else if (tN > tD)
            {
                tN = tD;

                if ((-d + b) < 0.0)
                {
                    sN = 0;
                }
                else if ((-d + b) > a)
                {
                    sN = sD;
                }
                else
                {
                    sN = -d + b;
                    sD = a;
                }
            }

            // A numerator that is almost zero is snapped to zero so that a zero denominator, such
            // as a degenerate segment with c = 0, does not produce NaN. A nonzero tN divided by tD
            // = 0 can still produce infinity.
            var sc = (Math.Abs(sN) < double.Epsilon ? 0.0 : sN / sD);
            var tc = (Math.Abs(tN) < double.Epsilon ? 0.0 : tN / tD);

            var dP = w + (sc * u) - (tc * v);
            var distance = dP.Length;

            pointThis = segment3.NegativeEnd + (sc * u);
            pointOther = other.NegativeEnd + (tc * v);

            return distance;
        }
        #endregion
        #endregion

        #region Line3 Methods

        #region Project Methods

        /// <summary>
        /// Projects this point <paramref name="point3"/> to the line <paramref name="line3"/>.
        /// </summary>
        /// <param name="point3">The point to project.</param>
        /// <param name="line3">The line to project to.</param>
        /// <returns>The projected point as a <see cref="Vector3"/>.</returns>
        public static Vector3 Project(this Vector3 point3, Line3 line3)
        {
            // This assumes Direction has unit length; otherwise the projected distance along the
            // line is scaled by its squared length.
            return line3.Origin + (line3.Direction.Dot(point3 - line3.Origin) * line3.Direction);
        }
        #endregion
        #endregion

        #region Direction methods

        #region SphericalToDirection Methods

        /// <summary>
        /// Converts spherical orientations into a direction.
        /// </summary>
        /// <param name="sphericalCoordinates">The spherical coordinates as a vector<br/>
        /// The x-component is the zenith angle in <b>radians</b>. (from -x axis, which is 0 to the direction given)<br/>
        /// The y-component is the azimuth angle in <b>radians</b> in yz-plane. (from -y axis, which is 0)<br/>
        /// </param>
        /// <returns>The <see cref="UnitVector3"/> representation of the direction.</returns>
        public static UnitVector3 SphericalToDirection(this Vector2 sphericalCoordinates)
        {
            // The x-component is sin(zenith)·cos(azimuth); for example, (pi/2, 0) maps to (1, 0,
            // 0), and a zenith of 0 maps to +z whatever the azimuth.
            return new UnitVector3(
                Math.Sin(sphericalCoordinates.X) * Math.Cos(sphericalCoordinates.Y),
                Math.Sin(sphericalCoordinates.X) * Math.Sin(sphericalCoordinates.Y),
                Math.Cos(sphericalCoordinates.X));
        }
        #endregion

        #region DirectionToSpherical Methods

        /// <summary>
        /// Converts this direction into spherical orientation.
        /// </summary>
        /// <param name="direction">The <see cref="UnitVector3"/> to convert.</param>
        /// <param name="up">The up vector used when the direction is along the z-axis.</param>
        /// <returns>The spherical orientation as vector in radians.
        /// <para>
        /// The spherical coordinates are stored as:
        /// x = zenith angle
        /// y = azimuth angle
        /// </para>
        /// </returns>
        public static Vector2 DirectionToSpherical(this UnitVector3 direction, UnitVector3 up)
        {
            double angleWZ = 0;
            // Straight up or down the azimuth is undefined, so it is taken from the up vector
            // instead, shifted by pi when looking up.
            if (Math.Abs(direction.X) < double.Epsilon && Math.Abs(direction.Y) < double.Epsilon)
            {
                if (direction.Z > 0)
                {
                    angleWZ = Math.PI + up.CalculateSphericalYAngle();
                }
                else
                {
                    angleWZ = up.CalculateSphericalYAngle();
                }
            }
            else
            {
                angleWZ = Math.Atan2(direction.Y, direction.X);
            }

            // Acos(Z) gives the zenith in [0, pi], and Atan2 gives the azimuth in (-pi, pi].
            return new Vector2(Math.Acos(direction.Z), angleWZ);
        }

        /// <summary>
        /// Calculates the angle of the given vector around the stright line described by vector from origin [0, 0, 0] to [0, 0, -1].
        /// </summary>
        /// <param name="up">The up vector to calculate the angle of.</param>
        /// <returns>Angle by <see cref="Math.PI"/>.</returns>
        public static double CalculateSphericalYAngle(this UnitVector3 up)
        {
            // Atan2 is given the absolute values, so atan lies in [0, pi/2] and the quadrant is
            // added below. The result is in [0, 2pi), except that the axis cases return -pi/2 for
            // the negative y axis.
            var atan = Math.Atan2(Math.Abs(up.Y), Math.Abs(up.X));

            // These exact zero tests handle the axes. When both components are zero, the first
            // test returns -pi/2.
            if (up.X == 0)
            {
                return up.Y > 0 ? Math.PI / 2 : -Math.PI / 2;
            }

            if (up.Y == 0)
            {
                return up.X > 0 ? 0 : Math.PI;
            }

            // In the quadrants with x < 0 and y > 0 or x > 0 and y < 0, this returns pi − atan or
            // 2pi − atan; for example, (-1, 2) gives about 2.03, as Atan2 does.
            if (up.X < 0)
            {
                return up.Y < 0 ? atan + Math.PI : Math.PI - atan;
            }

            return up.Y < 0 ? 2 * Math.PI - atan : atan;
        }
        #endregion
        #endregion

        #region Rotation Matrix Methods

        #region RotateAroundVector Methods

        /// <summary>
        /// Rotates this vector around another vector by an angle.
        /// <para>
        /// If the vector is null vector [0, 0, 0] then returns null vector.
        /// </para>
        /// </summary>
        /// <param name="rotate">The vector to rotate.</param>
        /// <param name="around">The vector to rotate around.</param>
        /// <param name="angle">The angle specified in radians to rotate the vector.</param>
        /// <returns>
        /// The resulting rotated vector. 
        /// If the parameter <paramref name="rotate"/> was given as the null vector then also the result is the null vector.
        /// </returns>
        public static Vector3 RotateAroundVector(this Vector3 rotate, Vector3 around, double angle)
        {
            // This is Rodrigues' rotation written out term by term. It assumes around has unit
            // length; any other length scales the result. A zero rotate vector gives the zero
            // vector.
            double x = rotate.X;
            double y = rotate.Y;
            double z = rotate.Z;
            double u = around.X;
            double v = around.Y;
            double w = around.Z;
            double ux = around.X * rotate.X;
            double uy = around.X * rotate.Y;
            double uz = around.X * rotate.Z;
            double vx = around.Y * rotate.X;
            double vy = around.Y * rotate.Y;
            double vz = around.Y * rotate.Z;
            double wx = around.Z * rotate.X;
            double wy = around.Z * rotate.Y;
            double wz = around.Z * rotate.Z;
            double sa = Math.Sin(angle);
            double ca = Math.Cos(angle);

            // element by element
            double nx = (u * (ux + vy + wz))
                + (((x * ((v * v) + (w * w))) - (u * (vy + wz))) * ca)
                + (((-wy + vz) * sa));
            double ny = (v * (ux + vy + wz))
                + (((y * ((u * u) + (w * w))) - (v * (ux + wz))) * ca)
                + (((wx - uz) * sa));
            double nz = (w * (ux + vy + wz))
                + (((z * ((u * u) + (v * v))) - (w * (ux + vy))) * ca)
                + (((-vx + uy) * sa));

            return new Vector3(nx, ny, nz);
        } 
        #endregion
        #endregion
    }
}
