/*
 * Adds no members to ChangedEventArgs; Empty is one shared instance that can be raised instead of
 * allocating new args.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class GraphicsChangedEventArgs : ChangedEventArgs
    {
        #region Static/const stuff

        public static readonly GraphicsChangedEventArgs Empty = new GraphicsChangedEventArgs();

        #endregion

        #region Ctor's

        public GraphicsChangedEventArgs() {}

        #endregion
    }
}
