namespace Tekla.Reviewer.MeasurementGraphics
{
    /// <summary>
    /// Describes measurement graphics state.
    /// </summary>
    public enum MeasurementGraphicsState
    {
        /// <summary>
        /// Snapping has not yet happened on at least one end of the measurement.
        /// </summary>
        PreviewFloating,

        /// <summary>
        /// Snapping has yet happened on both ends of the measurement.
        /// </summary>
        PreviewSnapped,

        /// <summary>
        /// Both ends are snapped and measurement is finished (But not yet done to the markup yet).
        /// </summary>
        Final,

        /// <summary>
        /// Measurement graphics are finished and selected.
        /// </summary>
        FinalSelected,
    }
}
