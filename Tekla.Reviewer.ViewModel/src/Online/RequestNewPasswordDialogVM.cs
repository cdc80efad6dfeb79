/*
 * Drives a dialog that asks the service to reset a forgotten password for an e-mail address. The
 * constructor subscribes to ResetPasswordCompleted and OnClose unsubscribes it. OnSubmit starts
 * the asynchronous reset and sets IsBusy. The completion handler clears IsBusy, closes the dialog
 * on success, and on failure updates IsEmailRealistic and shows each inner error's message.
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
    public class RequestNewPasswordDialogVM : DialogViewModel
    {
        private readonly IUserProfileManagement _profileManagement;

        public RequestNewPasswordDialogVM(IUserProfileManagement profileManagement)
            : base()
        {
            if (profileManagement == null) throw new ArgumentNullException("profileManagement");

            _profileManagement = profileManagement;
            _profileManagement.ResetPasswordCompleted += OnResetPasswordCompleted;
        }

        protected override void OnClose()
        {
            _profileManagement.ResetPasswordCompleted -= OnResetPasswordCompleted;
            base.OnClose();
        }

        protected override void OnSubmit()
        {            
            _profileManagement.ResetPasswordAsync(Email);
            IsBusy = true;
        }

        private void OnResetPasswordCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsBusy = false;
            if (e.Error != null)
            {
                // IsEmailRealistic becomes true only when the error's own message is null or
                // empty; any error with a message marks the e-mail as not realistic. This is set
                // before the message boxes below and also for errors that are not an
                // AggregateException.
                IsEmailRealistic = string.IsNullOrEmpty(e.Error.Message);
                AggregateException ex = e.Error as AggregateException;
                if (ex != null)
                {
                    // Each inner exception gets its own error box and is marked handled, so
                    // nothing is rethrown.
                    ex.Handle(x =>
                    {
                        string message = string.Format(Application.Current.FindStringResource("RequestNewPasswordDialogVM.NewPasswordFailed"), x.Message);
                        MessageBox.ShowError(message, "Tekla BIMsight - " + Application.Current.FindStringResource("RequestNewPasswordDialogVM.NewPasswordHeader"));
                        return true;
                    });
                }
            }
            else
            {
                Close();
            }
        }

        private bool _isEmailRealistic = true;
        public bool IsEmailRealistic
        {
            get
            {
                return _isEmailRealistic;
            }
            private set
            {
                if (value != _isEmailRealistic)
                {
                    _isEmailRealistic = value;
                    RaisePropertyChanged("IsEmailRealistic");
                }
            }
        }
    
        private string _email = string.Empty;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (value != _email)
                {
                    _email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }
    }
}
