using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains check for update complete event data.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
        Justification = "We use the same naming convention as Microsoft for event args.")]
    public class CheckForUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckForUpdateCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="version">The found available version string.</param>
        /// <param name="error">The error that possibly occurred while performing the task.</param>
        /// <param name="cancelled">If the task was cancelled, <c>true</c>; otherwise <c>false</c>.</param>
        /// <param name="userState">A user supplied state object for asynchronous tasks.</param>
        public CheckForUpdateCompletedEventArgs(string version, Exception error, bool cancelled, object userState = null)
            : base(error, cancelled, userState)
        {
            // A null version becomes an empty string, so handlers can test AvailableVersion
            // without a null check. It is also empty when the check failed or was cancelled and no
            // version was passed.
            AvailableVersion = version ?? string.Empty;
        }

        /// <summary>
        /// Gets the found available version string.
        /// </summary>
        public string AvailableVersion { get; private set; }
    }
}
