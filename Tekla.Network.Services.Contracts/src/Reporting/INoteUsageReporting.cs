namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Note specific usage reporting interface.
    /// </summary>
    public interface INoteUsageReporting
    {
        /// <summary>
        /// BCF exported as a file.
        /// </summary>
        /// <param name="numberOfNotes">The number of notes exported.</param>
        void BcfExportedAsFile(int numberOfNotes);

        /// <summary>
        /// BCF exported as an email.
        /// </summary>
        /// <param name="numberOfNotes">The number of notes exported.</param>
        void BcfExportedAsEmail(int numberOfNotes);

        /// <summary>
        /// Public note created.
        /// </summary>
        void PublicNoteCreated();
    }
}
