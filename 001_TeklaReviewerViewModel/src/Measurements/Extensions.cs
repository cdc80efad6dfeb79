using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Measurements
{
    static class Extensions
    {
        /// <summary>
        /// Copies all nine pick fields one to one; ToPickResult below is the exact inverse, so a
        /// field added to one must be added to both.
        /// </summary>
        public static MeasurementPick ToMeasurementPick(this PickResult pickResult)
        {
            return new MeasurementPick
            {
                Line = pickResult.Line,
                LineSegment = pickResult.LineSegment,
                LineSegmentType = pickResult.LineSegmentType,
                LineType = pickResult.LineType,
                Plane = pickResult.Plane,
                PlaneType = pickResult.PlaneType,
                Point = pickResult.Point,
                PointType = pickResult.PointType,
                Type = pickResult.Type,
            };
        }

        public static PickResult ToPickResult(this MeasurementPick measurementPick)
        {
            return new PickResult
            {
                Line = measurementPick.Line,
                LineSegment = measurementPick.LineSegment,
                LineSegmentType = measurementPick.LineSegmentType,
                LineType = measurementPick.LineType,
                Plane = measurementPick.Plane,
                PlaneType = measurementPick.PlaneType,
                Point = measurementPick.Point,
                PointType = measurementPick.PointType,
                Type = measurementPick.Type,
            };
        }
    }
}
