/*
 * Base exception for failed imports; the project, duplicate and compatibility exceptions in this
 * namespace derive from it, so one handler catches all of them.
 */
namespace Tekla.Reviewer
{
    using System;

    /// <summary>
    /// Failed to import project.
    /// </summary>
    public class ImportException : Exception
    {
        /// <summary>
        /// A message for fatal exception.
        /// </summary>
        internal const string FatalExceptionMessage = "Importing failed {0}";

        public ImportException()
        {            
        }

        public ImportException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// innerException must not be null, since its Message fills the format constant, e.g.
        /// "timeout" becomes "Importing failed timeout".
        /// </summary>
        public ImportException(Exception innerException)
            : base(string.Format(FatalExceptionMessage, innerException.Message), innerException)
        {
        }

        public ImportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
