using System;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Exception raised when a file was exported with program version newer compared to the currently installed one.
    /// </summary>
    public class NotCompatibleVersionException : FormatException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotCompatibleVersionException"/> class.
        /// </summary>
        public NotCompatibleVersionException()
            : base("Primitive has been created with later version of program.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotCompatibleVersionException"/> class
        /// with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public NotCompatibleVersionException(string message)
            : base(message)
        {
        }
    }
}
