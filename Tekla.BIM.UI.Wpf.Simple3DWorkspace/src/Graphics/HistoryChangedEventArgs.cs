namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// History Changed event args
    /// </summary>
    public class HistoryChangedEventArgs : ChangedEventArgs
    {
        #region Ctor's

        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryChangedEventArgs"/> class.
        /// </summary>
        public HistoryChangedEventArgs() { }

        #endregion
    }
}
