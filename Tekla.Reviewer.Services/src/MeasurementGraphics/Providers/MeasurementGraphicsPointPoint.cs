/*
 * Measures straight between two plainly picked points. The measurement takes both picks' points
 * unchanged and adds no drawing overrides of its own.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal sealed class MeasurementGraphicsPointPoint : MeasurementGraphicsProvider
    {
        public MeasurementGraphicsPointPoint()
            : base(PickTypes.GeometryPoints, PickTypes.Points)
        { }

        public override bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            // Both picks must be bare points, so any pick that also carries an edge or a plane is
            // handled by another provider.
            return base.CanCreateGraphics(startPick, endPick)
                && startPick.Type.HasFlag(PickResultTypes.Point)
                && !startPick.Type.HasFlag(PickResultTypes.LineSegment)
                && !startPick.Type.HasFlag(PickResultTypes.Plane)
                && endPick.Type.HasFlag(PickResultTypes.Point)
                && !endPick.Type.HasFlag(PickResultTypes.LineSegment)
                && !endPick.Type.HasFlag(PickResultTypes.Plane);
        }

        public override bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd)
        {
            if(!CanCreateGraphics(startPick, endPick))
            {
                throw new ArgumentOutOfRangeException("This measurement provider does not support these picked points.");
            }
            
            // Neither point is projected, so the measure line is the straight segment between the
            // two picks.
            measureStart = startPick.Point.Value;
            measureEnd = endPick.Point.Value;
            return true;
        }
    }
}
