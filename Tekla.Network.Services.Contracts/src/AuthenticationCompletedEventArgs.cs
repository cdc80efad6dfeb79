using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Dorsavia.ObjectModel;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains event data for an authentication completed event.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
        Justification = "We use the same naming convention as Microsoft for event args.")]
    public class AuthenticationCompletedEventArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="profile">The <see cref="Profile"/> returned from the authentication process.</param>
        /// <param name="error">The <see cref="Exception"/> that potentially occurred during the authentication process.</param>
        /// <param name="cancelled">If the authentication was cancelled.</param>
        /// <param name="userState">A user supplied state object for asynchronous tasks.</param>
        public AuthenticationCompletedEventArgs(Profile profile, Exception error, bool cancelled, object userState = null)
            : base(error, cancelled, userState)
        {
            // Stored as given with no null check, and reading it does not rethrow Error the way
            // AsyncCompletedEventArgs result accessors usually do. Handlers should check Error and
            // Cancelled before using Profile.
            Profile = profile;
        }

        /// <summary>
        /// Gets the <see cref="Profile"/> returned from the authentication process.
        /// </summary>
        public Profile Profile { get; private set; }
    }
}
