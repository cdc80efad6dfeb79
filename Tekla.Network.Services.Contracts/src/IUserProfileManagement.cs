using System;
using System.ComponentModel;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Interface for managing user profiles.
    /// </summary>
    public interface IUserProfileManagement
    {
        /// <summary>
        /// Registers a new user synchronously.
        /// </summary>
        /// <param name="registrationInfo">The new registration object.</param>        
        void RegisterUser(RegistrationInfo registrationInfo);

        /// <summary>
        /// Registers a new user asynchronously.  
        /// </summary>
        /// <param name="registrationInfo">The new registration object.</param>
        void RegisterUserAsync(RegistrationInfo registrationInfo);

        /// <summary>
        /// User changes password to a new one synchonously.
        /// </summary>
        /// <param name="oldPassword">Old password.</param>
        /// <param name="newPassword">New password.</param>        
        void ChangePassword(string oldPassword, string newPassword);

        /// <summary>
        /// User changes password to a new one asynchonously.
        /// </summary>
        /// <param name="oldPassword">Old password.</param>
        /// <param name="newPassword">New password.</param>
        void ChangePasswordAsync(string oldPassword, string newPassword);

        /// <summary>
        /// Resets password and sends the new temporary password to user synchronously.
        /// </summary>
        /// <param name="emailAddress">User's email used as username.</param>        
        void ResetPassword(string emailAddress);

        /// <summary>
        /// Resets password and sends the new temporary password to user asynchronously.
        /// </summary>
        /// <param name="emailAddress">User's email used as username.</param>
        void ResetPasswordAsync(string emailAddress);

        /// <summary>
        /// Event for user registration completed.
        /// </summary>
        event EventHandler<AsyncCompletedEventArgs> RegisterUserCompleted;

        /// <summary>
        /// Event for password change completed.
        /// </summary>
        event EventHandler<AsyncCompletedEventArgs> ChangePasswordCompleted;

        /// <summary>
        /// Event for password reset completed.
        /// </summary>
        event EventHandler<AsyncCompletedEventArgs> ResetPasswordCompleted;
    }
}
