/*
 * Draws composite symbols with an IWorkspaceGraphicsPen from straight lines only: a plane square,
 * dotted and dashed lines, four-stroke arrowheads, and arcs with optional arrowheads. Arcs are
 * chords of about 3 degrees each, and DrawArc calls DrawArrowhead to mark its ends.
 * MinimumSegmentLength is the threshold for degenerate lengths, squared lengths and vector
 * components throughout.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using Tekla.Common.Geometry;

    public static class WorkspaceGraphicsPenExtensions
    {
        /// <summary>
        /// Angular step for arc chords: 3 degrees, about 0.0524 radians.
        /// </summary>
        private const double MinimumArcLength = 3.0 * (Math.PI / 180.0); // In radians.
        private const double MinimumSegmentLength = 0.01;

        public static void DrawPlaneSymbol(
            this IWorkspaceGraphicsPen pen,
            ICamera camera,
            Vector3 point,
            UnitVector3 normal,
            double symbolSize,
            Vector2 viewSize)
        {
            // Converts symbolSize with the camera's world scale at the point before building the
            // square.
            symbolSize *= camera.GetWorldScale(point, viewSize);

            // Crossing with Z fails when the normal is nearly along Z. The checks below then try Y
            // and then X. The axes are not normalized, so their lengths follow the sine of the
            // angle to the chosen unit axis.
            Vector3 orthAxis1 = normal.Cross(Vector3.UnitZ);
            Vector3 orthAxis2 = normal.Cross(orthAxis1);

            if (orthAxis2.SquaredLength < MinimumSegmentLength)
            {
                orthAxis1 = normal.Cross(Vector3.UnitY);
                orthAxis2 = normal.Cross(orthAxis1);
            }

            if (orthAxis2.SquaredLength < MinimumSegmentLength)
            {
                orthAxis1 = normal.Cross(Vector3.UnitX);
                orthAxis2 = normal.Cross(orthAxis1);
            }

            orthAxis2 *= symbolSize;
            orthAxis1 *= symbolSize;

            // Four edges of a square with corners at point ± orthAxis2 ± orthAxis1.
            pen.DrawLine(point - orthAxis2 - orthAxis1, point + orthAxis2 - orthAxis1);
            pen.DrawLine(point - orthAxis2 + orthAxis1, point + orthAxis2 + orthAxis1);
            pen.DrawLine(point - orthAxis2 - orthAxis1, point - orthAxis2 + orthAxis1);
            pen.DrawLine(point + orthAxis2 - orthAxis1, point + orthAxis2 + orthAxis1);
        }

        #region Segmented lines

        public static void DrawDottedLine(this IWorkspaceGraphicsPen pen, Vector3 from, Vector3 to)
        {
            // Dashes of 50 with gaps of 200, in world units.
            DrawSegmentedLine(pen, from, to, 50.0, 200.0);
        }

        public static void DrawDashedLine(this IWorkspaceGraphicsPen pen, Vector3 from, Vector3 to)
        {
            // Dashes and gaps of 200 each.
            DrawSegmentedLine(pen, from, to, 200.0, 200.0);
        }

        public static void DrawSegmentedLine(
            this IWorkspaceGraphicsPen pen,
            Vector3 from,
            Vector3 to,
            double segmentLength,
            double segmentSeparation)
        {
            Vector3 direction = to - from;

            double length = direction.Length;

            // Lines no longer than MinimumSegmentLength are drawn solid.
            if (length > MinimumSegmentLength)
            {
                direction /= direction.Length;

                segmentLength = Math.Max(segmentLength, MinimumSegmentLength);
                segmentSeparation = Math.Max(segmentSeparation, MinimumSegmentLength);

                Vector3 current = from;

                // count is how many dash-plus-gap periods fit. A length of 1000 with 50 + 200
                // gives 4, so the loop draws dashes at 0–50, 250–300 and 500–550, and the closing
                // line covers 750–1000.
                double count = length / (segmentLength + segmentSeparation);

                // Make sure we are not drawing too many segments ...
                for (int i = 1; i < count && count < 50; i++)
                {
                    Vector3 next = current + (direction * segmentLength);

                    pen.DrawLine(current, next);

                    current = next + (direction * segmentSeparation);
                }

                pen.DrawLine(current, to);
            }
            else
            {
                pen.DrawLine(from, to);
            }
        }

        #endregion

        #region Arrowheads

        public static void DrawArrowhead(this IWorkspaceGraphicsPen pen, Vector3 from, Vector3 to, double arrowWidth = 200.0, double arrowLength = 200.0)
        {
            const int Count = 2;
            // Direction points from the tip "to" back toward "from", so the head opens toward the
            // line's start.
            Vector3 direction = from - to;

            double length = direction.Length;

            if (length > MinimumSegmentLength)
            {
                direction /= length;

                // A line shorter than the head scales both down. Length 100 with the defaults
                // gives width 100 and length 100.
                if (length < arrowLength)
                {
                    arrowWidth *= (length / arrowLength);
                    arrowLength = length;
                }

                // Width is halved into a half-width offset (Count = 2), so a width of 200 spreads
                // 100 each way.
                arrowWidth = Math.Max(arrowWidth / Count, MinimumSegmentLength);
                arrowLength = Math.Max(arrowLength, MinimumSegmentLength);

                Vector3 end = to + (arrowLength * direction);
                UnitVector3 n, t, b;

                // n, t and b form a frame around the direction. The four strokes run from the tip
                // to the base center ± t and ± b, giving a cross-shaped head.
                n = Perpendicular(direction).GetNormalized();
                t = direction.Cross(n).GetNormalized();
                b = direction.Cross(t).GetNormalized();

                pen.DrawLine(to, end + (arrowWidth * t));
                pen.DrawLine(to, end - (arrowWidth * t));
                pen.DrawLine(to, end + (arrowWidth * b));
                pen.DrawLine(to, end - (arrowWidth * b));
            }
        }

        #endregion

        #region Arcs

        public static void DrawArc(this IWorkspaceGraphicsPen pen, Vector3 center, Vector3 from, Vector3 to, double? radius = null, bool arrowheadAtStart = false, bool arrowheadAtEnd = false)
        {
            Vector3 fromDir = from - center;
            Vector3 toDir = to - center;

            double fromDist = fromDir.Length;
            double toDist = toDir.Length;

            // Nothing is drawn when either end sits on the center.
            if (fromDist > MinimumSegmentLength && toDist > MinimumSegmentLength)
            {
                fromDir /= fromDir.Length;
                toDir /= toDir.Length;

                if (radius != null)
                {
                    // A radius pulls both ends onto min(fromDist, toDist, radius) along their
                    // directions.
                    fromDist = toDist = Math.Min(Math.Min(fromDist, toDist), radius.Value);

                    from = center + (fromDir * fromDist);
                    to = center + (toDir * toDist);
                }

                Vector3 current = from;

                double cosTheta = fromDir.Dot(toDir);

                Vector3 axis = Vector3.UnitZ;

                double angularDistance = 0.0;

                // Only ends less than about 177.4 degrees apart take the general path.
                // Nearer-opposite ends use the half turn below.
                if (cosTheta > -0.999)
                {
                    // axis is normal to the arc plane. It stays short when the ends are parallel,
                    // which later suppresses the arrowheads.
                    axis = fromDir.Cross(toDir);

                    if (axis.Length >= MinimumSegmentLength)
                    {
                        axis /= axis.Length;
                    }

                    angularDistance = Math.Abs(Math.Acos(cosTheta));

                    // For 90 degrees, count is 30: points 1 to 29 are drawn here, and the closing
                    // line reaches "to". The distance is interpolated, so ends at different
                    // distances make a spiral.
                    double count = angularDistance / MinimumArcLength;

                    for (int i = 1; i < count; i++)
                    {
                        double amount = i / count;

                        Vector3 next = center + (Slerp(fromDir, toDir, amount).GetNormalized() * Lerp(fromDist, toDist, amount));

                        pen.DrawLine(current, next);

                        current = next;
                    }
                }
                else
                {
                    // The half turn rotates fromDir about Z within the XY plane, ignoring its Z,
                    // and leaves axis as UnitZ.
                    angularDistance = Math.PI;
                    for (double angle = 0; angle < Math.PI; angle += MinimumArcLength)
                    {
                        double cos = Math.Cos(angle);
                        double sin = Math.Sin(angle);

                        double amount = angle / Math.PI;

                        Vector3 next = center + (new Vector3(cos * fromDir.X - sin * fromDir.Y, sin * fromDir.X + cos * fromDir.Y, 0) * Lerp(fromDist, toDist, amount));

                        pen.DrawLine(current, next);

                        current = next;
                    }
                }

                // The closing chord always ends exactly at "to".
                pen.DrawLine(current, to);

                if (arrowheadAtStart || arrowheadAtEnd)
                {
                    if (axis.Length >= MinimumSegmentLength)
                    {
                        if (arrowheadAtStart)
                        {
                            // The tail sits 0.4 × arc length (angle × distance) off the end along
                            // the tangent from fromDir × axis, so the head follows the arc.
                            DrawArrowhead(pen, from - (fromDir.Cross(axis) * (angularDistance * fromDist * 0.4)), from, 200.0, 200.0);
                        }

                        if (arrowheadAtEnd)
                        {
                            DrawArrowhead(pen, to + (toDir.Cross(axis) * (angularDistance * toDist * 0.4)), to, 200.0, 200.0);
                        }
                    }
                }
            }
        }

        private static double Lerp(double from, double to, double amount)
        {
            // Amount 0 gives "from" and amount 1 gives "to".
            return (from * (1.0 - amount)) + (to * amount);
        }

        private static Vector3 Slerp(Vector3 from, Vector3 to, double amount)
        {
            // Expects unit vectors. sinTheta is zero for a zero angle, but DrawArc's loop does not
            // run then because count is 0.
            double angle = Math.Acos(from.Dot(to));
            double sinTheta = Math.Sin(angle);
            double arc = amount * angle;

            return ((Math.Sin(angle - arc) / sinTheta) * from) + ((Math.Sin(arc) / sinTheta) * to);
        }

        private static Vector3 Perpendicular(Vector3 vector)
        {
            // Crosses with an axis picked by the first component above the threshold. For example,
            // (1,0,0) × UnitY gives (0,0,1). A near-zero vector gets UnitX.
            if (Math.Abs(vector.X) > MinimumSegmentLength)
            {
                return vector.Cross(Vector3.UnitY);
            }
            else if (Math.Abs(vector.Y) > MinimumSegmentLength)
            {
                return vector.Cross(Vector3.UnitZ);
            }
            else if (Math.Abs(vector.Z) > MinimumSegmentLength)
            {
                return vector.Cross(Vector3.UnitX);
            }

            return Vector3.UnitX;
        }

        #endregion
    }
}
