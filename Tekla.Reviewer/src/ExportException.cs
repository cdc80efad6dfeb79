/*
 * Base exception for failed exports, with constructors for a plain message and for wrapping a
 * lower-level exception.
 */
namespace Tekla.Reviewer
{
    using System;

    /// <summary>
    /// Failed to Export project.
    /// </summary>
    public class ExportException : Exception
    {
        /// <summary>
        /// A message for fatal exception.
        /// </summary>
        internal const string FatalExceptionMessage = "Exporting failed {0}";

        public ExportException()
        {            
        }

        public ExportException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Builds the message from the format constant, e.g. an inner message "Disk full" yields
        /// "Exporting failed Disk full"; innerException must not be null because its Message is
        /// read.
        /// </summary>
        public ExportException(Exception innerException)
            : base(string.Format(FatalExceptionMessage, innerException.Message), innerException)
        {
        }

        public ExportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
