/*
 * Starts, resumes, ends and switches the online user session through the client's User API. Each
 * operation has a blocking form and an Async form. The blocking form runs the request through the
 * shared Call helper and reads the resulting profile from User. The Async form runs the blocking
 * form and reports the outcome through the single AuthenticationCompleted event. The Async forms
 * repeat the argument and state checks before starting, so those errors are thrown straight to the
 * caller instead of arriving in the event args.
 */
using System;
using System.ComponentModel.Composition;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.Commands;
using Tekla.Diagnostics;
using Tekla.XmlSerialization;

namespace Tekla.Network.Services
{
    [Export(typeof(IAuthentication))]
    internal sealed class Authentication : NetworkService, IAuthentication
    {
        #region Public methods

        /// <summary>
        /// Fails before any network call if the username is null or empty, or if a profile is
        /// already logged in. SwitchUser has no such logged-in check.
        /// </summary>
        public Profile BeginSession(string username, string password, bool storeCredentials = true)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            if (User.LoggedInProfile != null)
            {
                throw new InvalidOperationException("User already logged in");
            }

            Call(() => User.Login(username, password, storeCredentials));

            return User.LoggedInProfile;
        }

        public void BeginSessionAsync(string username, string password, bool storeCredentials = true)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            if (User.LoggedInProfile != null)
            {
                throw new InvalidOperationException("User already logged in");
            }

            // The continuation puts the task's exception and cancellation into the event args
            // rather than throwing them.
            Async.Run(() => BeginSession(username, password, storeCredentials)).
                ContinueInCurrentContext(
                    t => AuthenticationCompleted.Raise(
                        this,
                        // expecting that t.Result won't be accessed if Exception is not null
                        new AuthenticationCompletedEventArgs(
                            t.Exception == null ? t.Result : null,
                            t.Exception, t.IsCanceled, null)));
        }

        public Profile ContinueSession()
        {
            if (User.StoredProfile == null)
            {
                throw new InvalidOperationException("Cannot continue session. There is no stored user profile.");
            }

            Call(User.ContinueSession);

            // If continuing the session leaves no logged-in profile, this falls back to the stored
            // profile that was checked above.
            return User.LoggedInProfile ?? User.StoredProfile;
        }

        public void ContinueSessionAsync()
        {
            if (User.StoredProfile == null)
            {
                throw new InvalidOperationException("Cannot continue session. There is no stored user profile.");
            }

            Async.Run(() => ContinueSession()).
                ContinueInCurrentContext(
                    t => AuthenticationCompleted.Raise(
                        this,
                        // expecting that t.Result won't be accessed if Exception is not null
                        new AuthenticationCompletedEventArgs(
                            t.Exception == null ? t.Result : null,
                            t.Exception, t.IsCanceled, null)));
        }

        public void EndSession()
        {
            Call(() => User.Logout(true));
        }

        public void EndSessionAsync()
        {
            // Every session operation raises this same event, and the args carry no user state to
            // tell the operations apart. Ending a session always reports a null profile.
            Async.Run(EndSession).
                ContinueInCurrentContext(
                    t => AuthenticationCompleted.Raise(
                        this,
                        new AuthenticationCompletedEventArgs(
                            null,
                            t.Exception, t.IsCanceled, null)));
        }

        /// <summary>
        /// Unlike BeginSession, this does not require that no one is logged in. The password is not
        /// checked here.
        /// </summary>
        public Profile SwitchUser(string username, string password, bool storeCredentials = true)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            Call(() => User.SwitchUser(username, password, storeCredentials));

            return User.LoggedInProfile;
        }

        public void SwitchUserAsync(string username, string password, bool storeCredentials = true)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException("username");
            }

            Async.Run(() => SwitchUser(username, password, storeCredentials)).
                ContinueInCurrentContext(
                    t => AuthenticationCompleted.Raise(
                        this,
                        // expecting that t.Result won't be accessed if Exception is not null
                        new AuthenticationCompletedEventArgs(
                            t.Exception == null ? t.Result : null,
                            t.Exception, t.IsCanceled, null)));
        }

        #endregion

        #region AuthenticationCompleted events

        public event EventHandler<AuthenticationCompletedEventArgs> AuthenticationCompleted;

        #endregion
    }
}
