/*
 * Measures from a plain picked point to a picked face by projecting the point onto the face's
 * plane along its normal. GetMeasurementPoints keeps the point as measureStart and uses the foot
 * as measureEnd. The drawing overrides link the foot to the spot clicked on the face.
 */
using System;
using System.Collections.Generic;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsPointFace : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsPointFace()
            : base(PickTypes.GeometryPoints, PickTypes.Faces)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // The start pick must be a point without a plane; unlike other point providers, a
            // start that also carries a segment is still accepted here.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Point)
                && !startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }

            // First pick is a Point
            measureStart = startPick.Point.Value;

            Plane3 secondPlane = (Plane3)endPick.Plane;

            // Line perpendicular to plane through first point
            Line3 perpendiduclair = new Line3(measureStart, secondPlane.Normal);

            Vector3 firstProj;

            // If the normal line is reported as not meeting the plane, the end falls back to the
            // point clicked on the face.
            if(!IntersectionPlane3.Intersects(secondPlane, perpendiduclair))
            {
                measureEnd = endPick.Point.Value;
            }
            else
            {
                firstProj = (Vector3)IntersectionPlane3.IntersectionWith(secondPlane, perpendiduclair);
                measureEnd = firstProj;
            }
            // The method returns true for every accepted pair.
            return true;
        }

        protected override IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            // The dotted line runs from the foot to the clicked face point and is drawn even when
            // the two coincide.
            return new List<Segment3>(GraphicsHelper.GenerateDottedLine(measureEnd, endPick.Point.Value));
        }

        protected override IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            // The marker is built from the picked point, the foot and the clicked face point, in
            // that order.
            return new List<Segment3>(GraphicsHelper.GenerateRightAngleSquare(measureStart, measureEnd, endPick.Point.Value));
        }
    }
}
