namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Raised when a workspace switch changes value.
    /// </summary>
    public class WorkspaceSwitchChangedEventArgs : ChangedEventArgs
    {
        #region Static/const stuff

        /// <summary>
        /// <c>Empty</c> instance of this type.
        /// </summary>
        public static readonly WorkspaceSwitchChangedEventArgs Empty = new WorkspaceSwitchChangedEventArgs();

        #endregion

        #region Ctor's
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceSwitchChangedEventArgs"/> class.
        /// </summary>
        public WorkspaceSwitchChangedEventArgs() {}

        #endregion
    }
}
