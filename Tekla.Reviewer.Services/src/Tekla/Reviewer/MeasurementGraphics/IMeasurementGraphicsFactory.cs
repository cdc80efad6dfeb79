/*
 * Contract for building measurement markup from a start and end pick: it reports the pick kinds
 * accepted at each end and computes the two measurement points.
 */
using Tekla.BIM.Quantities;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.MeasurementGraphics
{
    public interface IMeasurementGraphicsFactory
    {
        /// <summary>
        /// Builds markup for the given state and length unit, and format is optional.
        /// </summary>
        MarkupEntity CreateGraphics(PickResult startPick, PickResult endPick, MeasurementGraphicsState state, LengthUnit unitType, string format = null);
        /// <summary>
        /// Returns the computed start and end through out parameters.
        /// </summary>
        bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 startMeasure, out Vector3 endMeasure);

        PickTypes SupportedStartPickTypes { get; }
        PickTypes SupportedEndPickTypes { get; }
    }
}
