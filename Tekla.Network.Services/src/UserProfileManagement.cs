/*
 * Registers new users, changes the logged-in user's password and requests a password reset through
 * the client's User API. Each blocking method validates its arguments and then runs the request
 * through the shared Call helper, which notifies the error observers and then rethrows failures.
 * Each Async form repeats the same checks, so argument and state errors are thrown directly to the
 * caller. It then runs the blocking method and raises its own completion event, carrying only the
 * exception and the cancellation flag.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Dorsavia.ObjectModel;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.Commands;
using Tekla.Diagnostics;
using A2O = Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services
{
    [Export(typeof(IUserProfileManagement))]
    internal sealed class UserProfileManagement : NetworkService, IUserProfileManagement
    {
        #region Public methods

        public void RegisterUser(RegistrationInfo registrationInfo)
        {
            if (registrationInfo == null)
            {
                throw new ArgumentNullException("registrationInfo");
            }

            // Only the registration object itself is null-checked. The lambda runs inside Call's
            // try block, so a null Country fails there as a NullReferenceException, which reaches
            // the error observers and is rethrown.
            Call(() => User.Register(
                registrationInfo.Email,
                registrationInfo.Password,
                registrationInfo.FirstName,
                registrationInfo.LastName,
                registrationInfo.Country.TwoLetterName,
                registrationInfo.MarketSegment,
                registrationInfo.CompanyName,
                registrationInfo.UsersModelingSoftware));
        }

        public void RegisterUserAsync(RegistrationInfo registrationInfo)
        {
            if (registrationInfo == null)
            {
                throw new ArgumentNullException("registrationInfo");
            }

            Async.Run(() => RegisterUser(registrationInfo)).ContinueInCurrentContext(
                t => RegisterUserCompleted.Raise(
                    this,
                    new AsyncCompletedEventArgs(t.Exception, t.IsCanceled, null)));
        }

        public void ChangePassword(string oldPassword, string newPassword)
        {
            // Empty strings are rejected the same way as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(oldPassword))
            {
                throw new ArgumentNullException("oldPassword");
            }

            if (string.IsNullOrEmpty(newPassword))
            {
                throw new ArgumentNullException("newPassword");
            }

            // This is checked before any network call, so with no session the service is never
            // contacted.
            if (A2O.User.LoggedInProfile == null)
            {
                throw new InvalidOperationException("There is no logged in user");
            }

            Call(() => User.ChangePassword(oldPassword, newPassword));
        }

        public void ChangePasswordAsync(string oldPassword, string newPassword)
        {
            if (string.IsNullOrEmpty(oldPassword))
            {
                throw new ArgumentNullException("oldPassword");
            }

            if (string.IsNullOrEmpty(newPassword))
            {
                throw new ArgumentNullException("newPassword");
            }

            if (User.LoggedInProfile == null)
            {
                throw new InvalidOperationException("There is no logged in user");
            }

            Async.Run(() => ChangePassword(oldPassword, newPassword)).ContinueInCurrentContext(
                t => ChangePasswordCompleted.Raise(
                    this,
                    new AsyncCompletedEventArgs(t.Exception, t.IsCanceled, null)));
        }

        public void ResetPassword(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException("emailAddress");
            }

            // Unlike ChangePassword, no logged-in user is needed here; the request is sent for the
            // given address.
            Call(() => User.RequestPasswordChange(emailAddress));
        }

        public void ResetPasswordAsync(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress))
            {
                throw new ArgumentNullException("emailAddress");
            }

            Async.Run(() => ResetPassword(emailAddress)).ContinueInCurrentContext(
                t => ResetPasswordCompleted.Raise(
                    this,
                    new AsyncCompletedEventArgs(t.Exception, t.IsCanceled, null)));
        }

        #endregion

        #region RegisterUserCompleted events

        /// <summary>
        /// Each operation has its own completion event, so a handler only sees outcomes of the
        /// operation it subscribed to.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> RegisterUserCompleted;

        #endregion

        #region ChangePasswordCompleted events

        public event EventHandler<AsyncCompletedEventArgs> ChangePasswordCompleted;

        #endregion

        #region ResetPasswordCompleted events

        public event EventHandler<AsyncCompletedEventArgs> ResetPasswordCompleted;

        #endregion
    }
}
