namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D {
    /// <summary>
    /// Possible types of navigation in 3D environment. Depending on the navigation mode, the camera moves with different movement vectors.
    /// </summary>
    public enum NavigationModes {
        /// <summary>
        /// First member, so it is both the zero value and the value of an uninitialised field.
        /// </summary>
        Rotate, // orbit style (rotation around origin) (default)
        Pan, // pan in x/y plane (also known as translation in whole 3d space apart from moving in view direction)
        Walk, // move eyeposition in x/y plane (not also in z-direction), the target is normed to height z = 0
        TurnHead, // moves the target on a sphere around the eye (according to mouse clicks in the viewport)

        /// <summary>
        /// Alias of Rotate with the same underlying value, so a switch statement cannot have case
        /// labels for both Default and Rotate.
        /// </summary>
        Default = Rotate
    }
}
