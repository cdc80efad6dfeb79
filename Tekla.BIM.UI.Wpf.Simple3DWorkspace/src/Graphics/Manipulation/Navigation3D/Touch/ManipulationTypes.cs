namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch {
    /// <summary>
    /// Possible touch manipulations in the screen for the touch workspace environment.
    /// </summary>
    public enum ManipulationTypes {
        /// <summary>
        /// Zero value, which is also the value a field holds before any gesture is recognised.
        /// </summary>
        None,

        /// <summary>
        /// Gesture kinds by finger count. Because TwoFingerDrag and TwoFingerPinch are separate
        /// members, a two-finger gesture has to be classified as one or the other before it is
        /// handled.
        /// </summary>
        SingleFingerDrag,
        TwoFingerDrag,
        TwoFingerPinch,
        MultiFingerDrag,

        /// <summary>
        /// Paint and erase members are for drawing input, not camera navigation.
        /// </summary>
        SinglePointPaint,
        MultiPointPaint,

        SinglePointErase
    }
}
