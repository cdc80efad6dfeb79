using System;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains the exceptions thrown from network connected services.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1032:ImplementStandardExceptionConstructors",
        Justification = "We want to contain specific messages with these exceptions.")]
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = "We need to extend from normal Exception and thus it needs to reference more classes.")]
    public class NetworkServiceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkServiceException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="technicalMessage">The technical message of this exception.</param>
        /// <param name="statusCode">The status code of this exception.</param>
        /// <param name="innerException">The inner exception causing this exception.</param>
        public NetworkServiceException(string message, string technicalMessage, string statusCode, Exception innerException = null)
            : base(message, innerException)
        {
            // Null becomes empty, so callers can report or compare TechnicalMessage and StatusCode
            // without null checks.
            TechnicalMessage = technicalMessage ?? string.Empty;
            StatusCode = statusCode ?? string.Empty;
        }

        /// <summary>
        /// Gets the technical exception message, that can be reported to Tekla.
        /// </summary>
        public string TechnicalMessage { get; private set; }

        /// <summary>
        /// Gets the status code of the exception.
        /// </summary>
        public string StatusCode { get; private set; }
    }
}
