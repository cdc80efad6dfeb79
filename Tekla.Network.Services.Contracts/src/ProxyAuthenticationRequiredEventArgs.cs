using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains event data for an authentication event.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
        Justification = "We use the same naming convention as Microsoft for event args.")]
    public class ProxyAuthenticationRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyAuthenticationRequiredEventArgs"/> class.
        /// </summary>
        /// <param name="ex">Exception which caused authentication required.</param>
        public ProxyAuthenticationRequiredEventArgs(WebException ex)
        {
            // Rejecting null here means handlers can always read Exception, for example its
            // Response, without a null check.
            if (ex == null) { throw new ArgumentNullException("ex"); }
            Exception = ex;
        }

        /// <summary>
        /// Gets web exception that caused the authentication required.
        /// </summary>
        public WebException Exception { get; private set; }
    }
}
