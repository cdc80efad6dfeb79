/*
 * Adds no members to ChangedEventArgs; the static Empty field supplies one shared instance to
 * raise without allocating.
 */
using System.Windows;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class MarkupsChangedEventArgs : ChangedEventArgs
    {
        #region Static/const stuff

        public static readonly MarkupsChangedEventArgs Empty = new MarkupsChangedEventArgs();

        #endregion

        #region Ctor's

        public MarkupsChangedEventArgs() {}

        #endregion
    }
}
