/*
 * Login dialog model that passes the email, password and remember flag to an authentication
 * service and closes when the service reports success. Submit starts a new session when the
 * current principal is not authenticated and switches user otherwise. It marks the dialog busy
 * until AuthenticationCompleted arrives. A failed attempt sets DidLoginFail and keeps the dialog
 * open for another try. IsValid is recomputed whenever the agreement flag or the email changes,
 * and LoginFormVM reuses all of this but never closes.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;
using Tekla.Network.Services;
using Tekla.Reviewer.ViewModel.Principal;

#pragma warning disable 1591
// ReSharper disable RedundantExtendsListEntry
namespace Tekla.Reviewer.ViewModel.Online
{
    public class LoginDialogVM : DialogViewModel
    {
        private readonly IAuthentication _authentication;
        private readonly TeklaPrincipal _principal;
        private bool _didLoginFail;
        private bool _agreementAccepted;
        private bool _showCancelButton;
        private bool _rememberCredentials = true;
        private string _password = string.Empty;
        private string _email = string.Empty;

        public LoginDialogVM(IAuthentication authentication, TeklaPrincipal principal)
        {
            if (authentication == null) { throw new ArgumentNullException("authentication"); }
            if (principal == null) { throw new ArgumentNullException("principal"); }

            _authentication = authentication;
            _principal = principal;

            _authentication.AuthenticationCompleted += OnAuthenticationCompleted;
            // Runs once so that IsValid starts false, because the agreement is not yet accepted,
            // instead of the base default of true.
            Validate();
        }

        #region Commands

        protected override void OnSubmit()
        {
            if (!_principal.Identity.IsAuthenticated)
            {
                _authentication.BeginSessionAsync(Email, Password, IsRememberCredentials);
            }
            else
            {
                _authentication.SwitchUserAsync(Email, Password, IsRememberCredentials);
            }

            // Busy stays set until OnAuthenticationCompleted clears it; until then the base Submit
            // and Cancel handlers do nothing.
            IsBusy = true;
        }

        protected override void OnClose()
        {
            // Detached before base.OnClose so that a closed dialog stops reacting to
            // authentication results.
            _authentication.AuthenticationCompleted -= OnAuthenticationCompleted;
            base.OnClose();
        }

        #endregion

        #region Events

        private void OnAuthenticationCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Busy is cleared on both outcomes so the user can retry after a failure.
            IsBusy = false;
            if (e.Error != null)
            {
                DidLoginFail = true;
            }
            else
            {
                DidLoginFail = false;
                // Close unsubscribes this handler, so any later completions from the service are
                // not seen.
                Close();
            }
        }

        private void Validate()
        {
            IsValid = IsAgreementAccepted && Email.Length > 5;
        }

        #endregion

        #region Property

        public bool DidLoginFail
        {
            get { return _didLoginFail; }
            set
            {
                if (_didLoginFail != value)
                {
                    _didLoginFail = value;
                    RaisePropertyChanged("DidLoginFail");
                }
            }
        }

        public bool IsAgreementAccepted
        {
            get { return _agreementAccepted; }
            set
            {
                if (_agreementAccepted != value)
                {
                    _agreementAccepted = value;

                    RaisePropertyChanged("IsAgreementAccepted");
                    Validate();
                }
            }
        }

        public bool IsRememberCredentials
        {
            get { return _rememberCredentials; }
            set
            {
                if (_rememberCredentials != value)
                {
                    _rememberCredentials = value;
                    RaisePropertyChanged("IsRememberCredentials");
                }
            }
        }

        public bool ShowCancelButton
        {
            get { return _showCancelButton; }
            set
            {
                if (_showCancelButton != value)
                {
                    _showCancelButton = value;
                    RaisePropertyChanged("ShowCancelButton");
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged("Email");
                    Validate();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Login view model for a form that stays on screen after a successful login.
    /// </summary>
    public class LoginFormVM : LoginDialogVM
    {
        public LoginFormVM(IAuthentication authentication, TeklaPrincipal principal) : base(authentication, principal)
        {
        }

        /// <summary>
        /// Because base.OnClose is skipped, RequestClose is never raised and the
        /// AuthenticationCompleted handler stays attached, so the form keeps reacting to later
        /// logins.
        /// </summary>
        protected override void OnClose()
        {
            // Will never shut down
        }
    }
}
