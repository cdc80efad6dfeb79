namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Confirmation dialog buttons
    /// </summary>
    public enum ConfirmationDialogButtons
    {
        /// <summary>
        /// Ok only
        /// </summary>
        Ok,

        /// <summary>
        /// Ok and Cancel
        /// </summary>
        OkCancel,

        /// <summary>
        /// Yes, No and Cancel
        /// </summary>
        YesNoCancel,

        /// <summary>
        /// Yes, YesToAll, No, NoToAll and Cancel
        /// </summary>
        YesNoAllCancel,

        /// <summary>
        /// Same as <see cref="Ok"/> and <see cref="OkCancel"/>
        /// </summary>
        OK = Ok,
        OKCancel = OkCancel,
    }

    /// <summary>
    /// Define the return value of a confirmation dialog
    /// </summary>
    public enum ConfirmationDialogResults
    {
        /// <summary>
        /// No return value. Corresponds to OK
        /// </summary>
        None,

        /// <summary>
        /// Yes return value
        /// </summary>
        Yes,

        /// <summary>
        /// No return value
        /// </summary>
        No,

        /// <summary>
        /// Cancel return value. Special "Abort"
        /// </summary>
        Cancel,

        /// <summary>
        /// Yes to all return value
        /// </summary>
        YesToAll,

        /// <summary>
        /// No to all return value
        /// </summary>
        NoToAll,

        /// <summary>
        /// The OK button's result, which is <see cref="Yes"/>
        /// </summary>
        OK = Yes
    }
}
