namespace Tekla.Reviewer.MeasurementGraphics
{
    using Tekla.BIM.Quantities;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Provides graphics for measurements tool
    /// </summary>
    public interface IMeasurementGraphicsProvider
    {
        /// <summary>
        /// Gets the supported start pick types.
        /// </summary>
        /// <value>
        /// The supported start pick types.
        /// </value>
        PickTypes SupportedStartPickTypes { get; }

        /// <summary>
        /// Gets the supported end pick types.
        /// </summary>
        /// <value>
        /// The supported end pick types.
        /// </value>
        PickTypes SupportedEndPickTypes { get; }

        /// <summary>
        /// Checks if provider is capable to create measurement graphics for given picks.
        /// </summary>
        bool CanCreateGraphics(PickResult startPick, PickResult endPick);

        /// <summary>
        /// Creates the graphics for given picks.
        /// </summary>
        MarkupEntityMultiMaterial CreateGraphics(PickResult startPick, PickResult endPick, MeasurementGraphicsState state, LengthUnit unitType, string format);

        /// <summary>
        /// Gets the measurement points for given picks.
        /// </summary>
        bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 startMeasure, out Vector3 endMeasure);
    }
}
