using System;
using System.Diagnostics.CodeAnalysis;
using Dorsavia.ObjectModel;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains all the operations for authentication and session establishment.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Naming",
        "CA1716:IdentifiersShouldNotMatchKeywords",
        Justification = "Marked as result of XCD-2061. May serve as an API change later on.")]
    public interface IAuthentication
    {
        /// <summary>
        /// Begins a new session using username and password.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>The Profile of the user.</returns>
        /// <param name="storeCredentials">
        /// Whether the credentials should be stored for future use or not. Default is to store the credentials.
        /// </param>
        Profile BeginSession(string username, string password, bool storeCredentials = true);

        /// <summary>
        /// Begins a new authentication process asynchronously.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="storeCredentials">
        /// Whether the credentials should be stored for future use or not. Default is to store the credentials.
        /// </param>
        void BeginSessionAsync(string username, string password, bool storeCredentials = true);

        /// <summary>
        /// Continues a session which has been currupted
        /// </summary>
        /// <remarks>
        /// Typically a session is corrupted when the user machine has been restored. In that case Computational Design has invalidated the session 
        /// authorization, but the license server is not aware of the restore. This operation will detect that the session has been restored and restore the session authorization.
        /// </remarks>
        /// <returns>The Profile of the user.</returns>
        Profile ContinueSession();

        /// <summary>
        /// Continues a session which has been currupted asynchronously
        /// </summary>
        /// <remarks>
        /// Typically a session is corrupted when the user machine has been restored. In that case Computational Design has invalidated the session 
        /// authorization, but the license server is not aware of the restore. This operation will detect that the session has been restored and restore the session authorization.
        /// </remarks>
        void ContinueSessionAsync();

        /// <summary>
        /// Ends a session by removing all authentication.
        /// </summary>
        void EndSession();

        /// <summary>
        /// Ends a session by removing all authentication asynchronously.
        /// </summary>
        void EndSessionAsync();

        /// <summary>
        /// Switches the current user by removing all authentication and logging in the specified user.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>The Profile of the user.</returns>
        /// <param name="storeCredentials">
        /// Whether the credentials should be stored for future use or not. Default is to store the credentials.
        /// </param>
        Profile SwitchUser(string username, string password, bool storeCredentials = true);

        /// <summary>
        /// Switches the current user by removing all authentication and logging in the specified user asynchronously.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <param name="storeCredentials">
        /// Whether the credentials should be stored for future use or not. Default is to store the credentials.
        /// </param>
        void SwitchUserAsync(string username, string password, bool storeCredentials = true);

        /// <summary>
        /// Event for reporting when authentication has completed.
        /// </summary>
        event EventHandler<AuthenticationCompletedEventArgs> AuthenticationCompleted;
    }
}
