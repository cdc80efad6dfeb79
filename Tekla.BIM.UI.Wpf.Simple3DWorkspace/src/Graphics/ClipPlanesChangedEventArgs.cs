/*
 * Adds nothing to ChangedEventArgs; Empty is one shared instance that callers can pass instead of
 * allocating new event data.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class ClipPlanesChangedEventArgs : ChangedEventArgs
    {
        #region Static/const stuff

        public static readonly ClipPlanesChangedEventArgs Empty = new ClipPlanesChangedEventArgs();

        #endregion

        #region Ctor's

        public ClipPlanesChangedEventArgs() {}

        #endregion
    }
}
