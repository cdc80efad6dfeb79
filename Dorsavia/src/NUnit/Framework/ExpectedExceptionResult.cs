using System;
using NUnit.Framework.Constraints;

namespace NUnit.Framework
{
    /// <summary>
    /// Interface implemented by a test fixture that handles expected exceptions itself.
    /// </summary>
    public interface IExpectException
    {
        /// <summary>
        /// Handles the exception thrown by the test.
        /// </summary>
        /// <param name="ex">The thrown exception.</param>
        void HandleException(Exception ex);
    }

    /// <summary>
    /// The ways in which an expected exception message may be matched.
    /// </summary>
    public enum MessageMatch
    {
        /// <summary>
        /// The message must match exactly.
        /// </summary>
        Exact = 0,

        /// <summary>
        /// The message must contain the expected text.
        /// </summary>
        Contains = 1,

        /// <summary>
        /// The message must match the regular expression.
        /// </summary>
        Regex = 2,

        /// <summary>
        /// The message must start with the expected text.
        /// </summary>
        StartsWith = 3
    }
}
