using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Measurements
{
    static class Extensions
    {
        /// <summary>
        /// Copies all nine pick fields one to one (the kinds are enums of the same values);
        /// ToPickResult below is the exact inverse, so a field added to one must be added to both.
        /// </summary>
        public static MeasurementPick ToMeasurementPick(this PickResult pickResult)
        {
            return new MeasurementPick
            {
                Line = pickResult.Line,
                LineSegment = pickResult.LineSegment,
                LineSegmentType = (MeasurementPick.PickLineSegmentType)pickResult.LineSegmentType,
                LineType = (MeasurementPick.PickLineType)pickResult.LineType,
                Plane = pickResult.Plane,
                PlaneType = (MeasurementPick.PickPlaneType)pickResult.PlaneType,
                Point = pickResult.Point,
                PointType = (MeasurementPick.PickPointType)pickResult.PointType,
                Type = (MeasurementPick.PickTypes)pickResult.Type,
            };
        }

        public static PickResult ToPickResult(this MeasurementPick measurementPick)
        {
            return new PickResult
            {
                Line = measurementPick.Line,
                LineSegment = measurementPick.LineSegment,
                LineSegmentType = (PickResultLineSegmentType)measurementPick.LineSegmentType,
                LineType = (PickResultLineType)measurementPick.LineType,
                Plane = measurementPick.Plane,
                PlaneType = (PickResultPlaneType)measurementPick.PlaneType,
                Point = measurementPick.Point,
                PointType = (PickResultPointType)measurementPick.PointType,
                Type = (PickResultTypes)measurementPick.Type,
            };
        }
    }
}
