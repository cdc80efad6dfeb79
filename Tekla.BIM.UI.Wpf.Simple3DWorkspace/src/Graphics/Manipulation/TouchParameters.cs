namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation {
    /// <summary>
    /// Parameters for the touch interaction.
    /// </summary>
    public static class TouchParameters {
        // 10 ~ 7.5 mm? (default) Quite hard to hit accurately with finger tap gesture
        public const double TapTolerance = 10.0f;

        /// <summary>
        /// A timeout in ms after which a tap-and-hold-event is fired.
        /// </summary>
        public const int TapAndHoldTimeout = 1000;

        /// <summary>
        /// A timeout in ms after which a double tap-event is fired if the gesture was recognized. Must not be smaller than 800ms.
        /// </summary>
        public const int DoubleTapTimeout = 800;

        /// <summary>
        /// A tolerance in px in which a following (second) tap (1. to go down, 2. go down) is recognized as double tap.
        /// </summary>
        // 15 ~ 7.5 mm?
        public const double DoubleTapTolerance = 15.0f;

        /// <summary>
        /// A threshold for the dot product of the direction vector of the first finger and second finger in a multi finger manipulation.
        /// </summary>
        public const double TwoFingerDragDotProductTolerance = 0.9;
    }
}
