/*
 * Drives a dialog that changes the signed-in user's password through IUserProfileManagement. The
 * constructor subscribes to ChangePasswordCompleted and OnClose unsubscribes, so the handler is
 * live only while the dialog is open. OnSubmit starts the asynchronous change and sets IsBusy. The
 * completion handler clears IsBusy, then either closes the dialog on success or reports the
 * failure, marking the old password as wrong when the server's status code says so.
 * IsPasswordValid is recomputed and announced whenever any of the three password fields changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Tekla.Network.Services;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.Shell;
using MessageBox = Tekla.Reviewer.ViewModel.Shell.MessageBox;

namespace Tekla.Reviewer.ViewModel.Online
{
    public class PasswordChangeDialogVM : DialogViewModel
    {
        private const int PasswordMinimumLength = 6;
        private readonly IUserProfileManagement _profileManagement;

        public PasswordChangeDialogVM(IUserProfileManagement profileManagement)
            : base()
        {
            if (profileManagement == null) throw new ArgumentNullException("profileManagement");

            _profileManagement = profileManagement;
            _profileManagement.ChangePasswordCompleted += OnChangePasswordCompleted;
        }

        protected override void OnClose()
        {
            _profileManagement.ChangePasswordCompleted -= OnChangePasswordCompleted;
            base.OnClose();
        }

        protected override void OnSubmit()
        {
            _profileManagement.ChangePasswordAsync(OldPassword, NewPassword);
            IsBusy = true;
        }

        /// <summary>
        /// Errors are examined only when they arrive as an AggregateException. Handle visits every
        /// inner exception, and because the predicate returns true each time, none is rethrown. An
        /// error of any other type leaves the dialog open with no message and IsOldPasswordOK
        /// unchanged.
        /// </summary>
        private void OnChangePasswordCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsBusy = false;
            if (e.Error != null)
            {
                AggregateException ex = e.Error as AggregateException;
                if (ex != null)
                {
                    ex.Handle(x =>
                    {
                        // The flag is reset for each inner exception so that an earlier failed
                        // attempt does not keep it false. With several inner exceptions, the last
                        // one decides.
                        IsOldPasswordOK = true;
                        NetworkServiceException serviceException = x as NetworkServiceException;
                        if (serviceException != null)
                        {
                            // A status code containing currentPasswordInvalid or Unauthorized is
                            // shown on the old-password field rather than in a message box. Any
                            // other service error, or an exception that is not a
                            // NetworkServiceException, shows the exception's message in an error
                            // box.
                            if (serviceException.StatusCode != null &&
                                (serviceException.StatusCode.Contains("currentPasswordInvalid") ||
                                serviceException.StatusCode.Contains("Unauthorized")))
                            {
                                IsOldPasswordOK = false;
                            }
                            else
                            {
                                string message = string.Format(Application.Current.FindStringResource("PasswordChangeDialogVM.ChangePasswordFailed"), x.Message);
                                MessageBox.ShowError(message, "Tekla BIMsight - " + Application.Current.FindStringResource("PasswordChangeDialogVM.ChangePasswordHeader"));
                            }
                        }
                        else
                        {
                            string message = string.Format(Application.Current.FindStringResource("PasswordChangeDialogVM.ChangePasswordFailed"), x.Message);
                            MessageBox.ShowError(message, "Tekla BIMsight - " + Application.Current.FindStringResource("PasswordChangeDialogVM.ChangePasswordHeader"));
                        }
                        return true;
                    });
                }
            }
            else
            {
                Close();
            }
        }

        private string _newPassword = string.Empty;
        public bool IsPasswordValid
        {
            get
            {
                // Example: old "abc123" with new and repeated "xyz789" gives true. A new "xyz78"
                // (5 characters) fails the length test, a different repeat fails the match, and a
                // new password equal to the old one fails the last test.
                return NewPassword.Length >= PasswordMinimumLength && NewPassword.Equals(RepeatedPassword) && !OldPassword.Equals(NewPassword);
            }
        }

        private string _oldPassword = string.Empty;
        public string OldPassword
        {
            get
            {
                return _oldPassword;
            }
            set
            {
                if (!string.Equals(value, _oldPassword))
                {                    
                    _oldPassword = value;
                    RaisePropertyChanged("OldPassword");
                    // IsPasswordValid depends on all three password fields, so each of their
                    // setters announces it too.
                    RaisePropertyChanged("IsPasswordValid");
                }
            }
        }

        private bool _isOldPasswordOK = true;
        public bool IsOldPasswordOK
        {
            get
            {
                return _isOldPasswordOK;
            }
            set
            {
                if (!Equals(value, _isOldPasswordOK))
                {                    
                    _isOldPasswordOK = value;
                    RaisePropertyChanged("IsOldPasswordOK");
                }
            }
        }

        public string NewPassword
        {
            get
            {
                return _newPassword;
            }
            set
            {
                if (!string.Equals(value, _newPassword))
                {                    
                    _newPassword = value;
                    RaisePropertyChanged("NewPassword");
                    RaisePropertyChanged("IsPasswordValid");
                }
            }
        }

        private string _repeatedPassword = string.Empty;

        public string RepeatedPassword
        {
            get
            {
                return _repeatedPassword;
            }
            set
            {
                if (!string.Equals(value, _repeatedPassword))
                {                    
                    _repeatedPassword = value;
                    RaisePropertyChanged("RepeatedPassword");
                    RaisePropertyChanged("IsPasswordValid");
                }
            }
        }
    }
}
