/*
 * Adds no members to ChangedEventArgs; the static Empty field is one shared instance, and
 * CameraAnimatedEventArgs hides it with its own Empty.
 */
using System.Windows;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class CameraChangedEventArgs : ChangedEventArgs
    {
        #region Static/const stuff

        public static readonly CameraChangedEventArgs Empty = new CameraChangedEventArgs();

        #endregion

        #region Ctor's

        public CameraChangedEventArgs() {}

        #endregion
    }
}
