namespace Tekla.Reviewer.MeasurementGraphics
{
    /// <summary>
    /// Describes measurement graphics state.
    /// </summary>
    [System.Flags]
    public enum MeasurementGraphicsState
    {
        /// <summary>
        /// Snapping has not yet happened on at least one end of the measurement.
        /// </summary>
        PreviewFloating = 1,

        /// <summary>
        /// Snapping has yet happened on both ends of the measurement.
        /// </summary>
        PreviewSnapped = 2,

        /// <summary>
        /// Both ends are snapped and measurement is finished (But not yet done to the markup yet).
        /// </summary>
        Final = 4,

        /// <summary>
        /// Measurement graphics are finished and selected.
        /// </summary>
        FinalSelected = Final | Highlighted,

        /// <summary>
        /// Added to a state to draw it highlighted.
        /// </summary>
        Highlighted = 8,

        /// <summary>
        /// Measurement graphics without the distance text.
        /// </summary>
        Preset = 16,

        // Names the view models use.
        NotSelected = Final,
        Committed = Final,
        Preview = PreviewFloating,
        Snap = PreviewSnapped,
    }
}
