/*
 * Subclass of the camera-change event data that adds no members; its `new` Empty field hides the
 * base class's shared Empty instance.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class CameraAnimatedEventArgs : CameraChangedEventArgs
    {
        #region Static/const stuff

        public new static readonly CameraAnimatedEventArgs Empty = new CameraAnimatedEventArgs();

        #endregion

        #region Ctor's

        public CameraAnimatedEventArgs() {}

        #endregion
    }
}
