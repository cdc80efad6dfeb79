using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.Common.Geometry;

namespace Tekla.Reviewer.Services.MeasurementGraphics
{
    /// <summary>
    /// Provides static utility methods for creating measurement graphics.
    /// </summary>
    public static class GraphicsHelper
    {
        /// <summary>
        /// Calculates the anchor point to which text has to be attached.
        /// </summary>
        /// <param name="text">
        /// The text to attach.
        /// </param>
        /// <returns>
        /// The point on which text anchor has to be positioned.
        /// </returns>
        public static Vector2 TextOffset(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Width is estimated at 7 units per character, so "12.5 mm" (7 chars) gives 49 and the
            // anchor sits at -24.5, centring the text on the point.
            int textLength = text.Length * 7;
            return new Vector2(-textLength / 2.0, 0);
        }

        /// <summary>
        /// Calculates the anchor point to which outlined text has to be attached.
        /// </summary>
        /// <param name="text">
        /// The text to attach.
        /// </param>
        /// <returns>
        /// The point on which text anchor has to be positioned.
        /// </returns>
        public static Vector2 OutlinedTextOffset(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Same 7-per-character estimate plus 6 units of padding, matching the box width used
            // by GenerateTextOutline so the text stays centred in its outline.
            int potentialTextLength = (text.Length * 7) + 6;
            return new Vector2(-potentialTextLength / 2.0, 0);
        }

        /// <summary>
        /// Generates the outline for a rectangular shape, which will be used as background for the text.
        /// </summary>
        /// <param name="text">
        /// The text to be shown.
        /// </param>
        /// <param name="offset">
        /// The text anchor point.
        /// </param>
        /// <returns>
        /// The outline of the Background box.
        /// </returns>
        public static IEnumerable<Segment2> GenerateTextOutline(string text, Vector2 offset)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            // Box width must match OutlinedTextOffset; for "100" it is 3*7+6 = 27, so the outline
            // runs from x = -1 to 27 and y = -1 to 18 around the offset.
            int potentialTextLength = (text.Length * 7) + 6;
            var segmentList = new List<Segment2>
            {
                new Segment2(new Vector2(-1, -1) + offset, new Vector2(potentialTextLength, -1) + offset),
                new Segment2(new Vector2(potentialTextLength, -1) + offset, new Vector2(potentialTextLength, 18) + offset),
                new Segment2(new Vector2(potentialTextLength, 18) + offset, new Vector2(-1, 18) + offset),
                new Segment2(new Vector2(-1, 18) + offset, new Vector2(-1, -1) + offset)
            };
            return segmentList;
        }

        /// <summary>
        /// Generates a solid line.
        /// </summary>
        /// <param name="firstPoint">
        /// First point of the line.
        /// </param>
        /// <param name="secondPoint">
        /// Second point of the line.
        /// </param>
        /// <returns>
        /// <see cref="IEnumerable{Segment}"/> which are creating the line.
        /// </returns>
        public static IEnumerable<Segment3> GenerateSolidLine(Vector3 firstPoint, Vector3 secondPoint)
        {
            // Coincident points give no segment rather than a zero-length one.
            if ((firstPoint - secondPoint).SquaredLength < double.Epsilon)
            {
                return Enumerable.Empty<Segment3>();
            }
            var segmentList = new List<Segment3> { new Segment3(firstPoint, secondPoint) };
            return segmentList;
        }

        /// <summary>
        /// Generates a dotted line.
        /// </summary>
        /// <param name="firstPoint">
        /// The first point of the line.
        /// </param>
        /// <param name="secondPoint">
        /// The second point of the line.
        /// </param>
        /// <returns>
        /// <see cref="IEnumerable{Segment}"/> which are creating a dotted line.
        /// </returns>
        public static IEnumerable<Segment3> GenerateDottedLine(Vector3 firstPoint, Vector3 secondPoint)
        {
            // With step 5 and count 200 the line is split into 200 pieces and every fifth is
            // drawn, giving 40 short dots with gaps four pieces long.
            return GenerateSegmentedLine(firstPoint, secondPoint, 5, 200);
        }

        /// <summary>
        /// Generates a dahsed line.
        /// </summary>
        /// <param name="firstPoint">
        /// The first point of the line.
        /// </param>
        /// <param name="secondPoint">
        /// The second point of the line.
        /// </param>
        /// <returns>
        /// <see cref="IEnumerable{Segment}"/> which are creating a dashed line.
        /// </returns>
        public static IEnumerable<Segment3> GenerateDashedLine(Vector3 firstPoint, Vector3 secondPoint)
        {
            // With step 2 and count 40 every other piece of 40 is drawn, giving 20 dashes of equal
            // dash and gap length.
            return GenerateSegmentedLine(firstPoint, secondPoint, 2, 40);
        }

        /// <summary>
        /// Generates a segmented line.
        /// </summary>
        /// <param name="firstPoint">
        /// The first point of the line.
        /// </param>
        /// <param name="secondPoint">
        /// The second point of the line.
        /// </param>
        /// <param name="step">
        /// Sets sizes of gap and segment of a line.
        /// If the value of <paramref name="step"/> is even, then gap and segment will be the same,
        /// but if the value of <paramref name="step"/> is odd, then the gap will have one unit bigger size.
        /// </param>
        /// <param name="count">
        /// Sets the count of segments.
        /// </param>
        /// <returns>
        /// <see cref="IEnumerable{Segment}"/> which are creating a segmented line.
        /// </returns>
        public static IEnumerable<Segment3> GenerateSegmentedLine(Vector3 firstPoint, Vector3 secondPoint, int step, int count)
        {
            Vector3 pointsVector = firstPoint - secondPoint;
            // Coincident end points yield an empty line.
            if (pointsVector.Length < double.Epsilon)
            {
                return Enumerable.Empty<Segment3>();
            }
            var segmentList = new List<Segment3>();
            // One piece is 1/count of the full length; a drawn segment covers piece i to i+1, and
            // the loop skips step-1 pieces between segments.
            Vector3 dVector = (secondPoint - firstPoint) / count;
            if (dVector.SquaredLength > double.Epsilon)
            {
                // The last piece drawn is the largest multiple of step below count, so the line
                // may end short of secondPoint when count is not a multiple of step.
                for (int i = 0; i < count; i += step)
                {
                    var fromPoint = new Vector3(firstPoint.X + (dVector.X * i), firstPoint.Y + (dVector.Y * i), firstPoint.Z + (dVector.Z * i));
                    var toPoint = new Vector3(firstPoint.X + (dVector.X * (i + 1)), firstPoint.Y + (dVector.Y * (i + 1)), firstPoint.Z + (dVector.Z * (i + 1)));
                    // If a single piece is too short to register, the whole line is dropped rather
                    // than returned partly built.
                    if ((fromPoint - toPoint).SquaredLength < double.Epsilon)
                    {
                        segmentList.Clear();
                        break;
                    }
                    segmentList.Add(new Segment3(fromPoint, toPoint));
                }
            }
            return segmentList;
        }

        /// <summary>
        /// Generates an arrow, which to point to <paramref name="toPoint"/>.
        /// </summary>
        /// <param name="fromPoint">The point where arrow line will be starting.</param>
        /// <param name="toPoint">The point the arrow will pointing.</param>
        /// <returns><see cref="IEnumerable{Segment}"/> which are creating the arrow.</returns>
        public static IEnumerable<Segment3> GenerateArrow(Vector3 fromPoint, Vector3 toPoint)
        {
            Vector3 pointsVector = fromPoint - toPoint;
            // Coincident points give no arrow, which also keeps directionLength non-zero in the
            // divisions below.
            if (pointsVector.SquaredLength < double.Epsilon)
            {
                return Enumerable.Empty<Segment3>();
            }
            var segmentList = new List<Segment3>();
            try
            {
                Vector3 direction = toPoint - fromPoint;
                double directionLength = direction.Length;

                // Calculate points for the smaller arrow
                double smallArrowSize = direction.Length / 100;
                const double Angle = 3.0d;
                // Angle is passed to Math.Tan as radians; the result scales direction, so
                // thirdPoint lies on the line past or before toPoint depending on the sign of
                // Tan(3).
                double thirdPointOffset = smallArrowSize / (2 * (Math.Tan(Angle) / 2) * directionLength);
                Vector3 thirdPoint = toPoint + (thirdPointOffset * direction);
                // Each rotation vector swaps and negates components of direction to get a vector
                // roughly across it; three such vectors give three triangles so the head stays
                // visible from several view angles.
                var rotationVector = new Vector3(-direction.Y, direction.X, -direction.Z);

                // Dividing by directionLength turns the rotation vector, whose length equals the
                // line length, into a half-width of smallArrowSize / 2.
                double axisOffset = smallArrowSize / (2 * directionLength);
                Vector3 fourthPoint = thirdPoint + (axisOffset * rotationVector);
                Vector3 fifthPoint = thirdPoint - (axisOffset * rotationVector);

                // First arrow
                segmentList.Add(new Segment3(toPoint, fourthPoint));
                segmentList.Add(new Segment3(toPoint, fifthPoint));
                segmentList.Add(new Segment3(fourthPoint, fifthPoint));

                // Second arrow
                var secondRotationVector = new Vector3(-direction.X, -direction.Z, direction.Y);
                double secondAxisOffset = smallArrowSize / (2 * directionLength);
                Vector3 sixthPoint = thirdPoint + (secondAxisOffset * secondRotationVector);
                Vector3 seventhPoint = thirdPoint - (secondAxisOffset * secondRotationVector);

                segmentList.Add(new Segment3(toPoint, sixthPoint));
                segmentList.Add(new Segment3(toPoint, seventhPoint));
                segmentList.Add(new Segment3(sixthPoint, seventhPoint));

                // Third arrow
                var thirdRotationVector = new Vector3(-direction.Z, -direction.Y, direction.X);
                double thirdAxisOffset = smallArrowSize / (2 * directionLength);
                Vector3 eightPoint = thirdPoint + (thirdAxisOffset * thirdRotationVector);
                Vector3 nigthPoint = thirdPoint - (thirdAxisOffset * thirdRotationVector);

                segmentList.Add(new Segment3(toPoint, eightPoint));
                segmentList.Add(new Segment3(toPoint, nigthPoint));
                segmentList.Add(new Segment3(eightPoint, nigthPoint));
            }
            catch (Exception)
            {
                segmentList.Clear();
            }
            return segmentList;
        }

        /// <summary>
        /// Generates a right angle square.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="middle">The corner point.</param>
        /// <param name="end">The end point.</param>
        /// <returns><see cref="IEnumerable{Segment3}"/> which are creating the right angle square.</returns>
        public static IEnumerable<Segment3> GenerateRightAngleSquare(Vector3 start, Vector3 middle, Vector3 end)
        {
            Vector3 startVector = start - middle;
            Vector3 endVector = end - middle;
            Vector3 startEndVector = end - start;
            // Any two coincident points leave no corner to mark.
            if (startVector.SquaredLength < double.Epsilon ||
                endVector.SquaredLength < double.Epsilon ||
                startEndVector.SquaredLength < double.Epsilon)
            {
                return Enumerable.Empty<Segment3>();
            }
            var segmentList = new List<Segment3>();

            double originalStartLength = (start - middle).Length;
            double originalEndLength = (end - middle).Length;
            // The mark is 10% of the shorter leg, so legs of 200 and 50 give a 5-unit square.
            double boxSizeLength = Math.Min(originalStartLength, originalEndLength) * 0.1;
            // Marks of 0.01 or less are skipped as too small to draw.
            if (boxSizeLength > 0.01)
            {
                Vector3 betweenStart = CalculateBetweenPoints(start, middle, boxSizeLength);
                Vector3 betweenEnd = CalculateBetweenPoints(end, middle, boxSizeLength);
                // Adding the end offset to the start-side point gives the fourth corner of the
                // square; only the two outer sides are drawn because the legs themselves already
                // show the inner ones.
                Vector3 boxFarEdge = betweenStart + (betweenEnd - middle);
                segmentList.Add(new Segment3(betweenStart, boxFarEdge));
                segmentList.Add(new Segment3(betweenEnd, boxFarEdge));
            }
            return segmentList;
        }

        /// <summary>
        /// Calculates the point lying at the given distance from <paramref name="end"/>
        /// in the direction of <paramref name="start"/>.
        /// </summary>
        /// <param name="start">The start point.</param>
        /// <param name="end">The far point.</param>
        /// <param name="distance">The distance between points.</param>
        /// <returns>The new point.</returns>
        private static Vector3 CalculateBetweenPoints(Vector3 start, Vector3 end, double distance)
        {
            // The caller has already rejected start equal to end, so normalising does not see a
            // zero vector.
            UnitVector3 normalizedOffsetLine = (start - end).GetNormalized();
            return (normalizedOffsetLine * distance) + end;
        }

        /// <summary>
        /// Generates a small plane for visualize a plane.
        /// </summary>
        /// <param name="point">The point</param>
        /// <param name="normal">The normal of the plane.</param>
        /// <returns>The edges of the plane.</returns>
        public static IEnumerable<Segment3> GeneratePlaneHighlight(Vector3 point, UnitVector3 normal)
        {
            // Default half-size of 500, giving a 1000 by 1000 square.
            return GeneratePlaneHighlight(point, normal, 500);
        }

        /// <summary>
        /// Generates a small plane for visualize a plane.
        /// </summary>
        /// <param name="point">The point</param>
        /// <param name="normal">The normal of the plane.</param>
        /// <param name="size">The size of the edges of the plane.</param>
        /// <returns>The edges of the plane.</returns>
        public static IEnumerable<Segment3> GeneratePlaneHighlight(Vector3 point, UnitVector3 normal, double size)
        {
            // The two in-plane axes come from cross products with world Y; when the normal is
            // parallel to Y both are zero, so world Z is used instead.
            Vector3 vX = normal.Cross(Vector3.UnitY);
            Vector3 vY = normal.Cross(vX);

            if (vY.Equals(Vector3.Zero))
            {
                vX = normal.Cross(Vector3.UnitZ);
                vY = normal.Cross(vX);
            }
            // The cross products are not normalised here, so the square shrinks as the normal
            // nears the reference axis; size is its half-width only when the axes are
            // perpendicular.
            vY = vY * size;
            vX = vX * size;
            return new[]
                       {
                           new Segment3(point - vY - vX, point + vY - vX),
                           new Segment3(point - vY + vX, point + vY + vX),

                           new Segment3(point - vY - vX, point - vY + vX),
                           new Segment3(point + vY - vX, point + vY + vX)
                       };
        }

        /// <summary>
        /// Generates a cube for visualize a single point.
        /// </summary>
        /// <param name="point">The point</param>
        /// <returns>The edges of the cube.</returns>
        public static IEnumerable<Tekla.Common.Geometry.Segment3> GeneratePointHighlight(Vector3 point)
        {
            // Draws an octahedron-like wireframe with vertices 10 units out along each world axis,
            // so the marker has a fixed model-space size regardless of zoom.
            return new[]
                       {
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitX * 10, point + Vector3.UnitX * 10),                          
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitX * 10, point + Vector3.UnitY * 10),
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitX * 10, point + Vector3.UnitY * 10),
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitX * 10, point - Vector3.UnitY * 10),
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitX * 10, point - Vector3.UnitY * 10),
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitY * 10, point + Vector3.UnitY * 10),

                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitX * 10, point + Vector3.UnitZ * 10),                          
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitX * 10, point + Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitX * 10, point - Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitX * 10, point - Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitZ * 10, point + Vector3.UnitZ * 10),

                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitY * 10, point + Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitY * 10, point + Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point + Vector3.UnitY * 10, point - Vector3.UnitZ * 10),
                           new Tekla.Common.Geometry.Segment3(point - Vector3.UnitY * 10, point - Vector3.UnitZ * 10),                           
                       };
        }
    }
}
