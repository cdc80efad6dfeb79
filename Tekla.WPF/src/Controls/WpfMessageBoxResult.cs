namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Extended message box result
    /// </summary>
    public enum WpfMessageBoxResult : int
    {
        /// <summary>
        /// OK value
        /// </summary>
        Ok,

        /// <summary>
        /// Cancel value
        /// </summary>
        Cancel,

        /// <summary>
        /// Yes value
        /// </summary>
        Yes,

        /// <summary>
        /// No value
        /// </summary>
        No,

        /// <summary>
        /// None value
        /// </summary>
        None,

        /// <summary>
        /// Yes to all value
        /// </summary>
        YesToAll,

        /// <summary>
        /// No to all value
        /// </summary>
        NoToAll,

        /// <summary>
        /// Same as <see cref="Ok"/>
        /// </summary>
        OK = Ok
    }
}
