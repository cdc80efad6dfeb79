/*
 * Turns the online account commands into dialog requests. Each command builds a new view model
 * from the imported services and raises the matching Show event for the view to display it.
 * Changing a password is offered only to a signed-in user; anyone else gets the sign-in dialog
 * instead.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.Network.Services;
using Tekla.Reviewer.ViewModel.Principal;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Online
{
    /// <summary>
    /// Creates the account dialogs' view models and asks the view to show them.
    /// </summary>
    [Export(typeof(DialogActivator))]
    public sealed class DialogActivator
    {
        [Import(typeof(IAuthentication))]
        public IAuthentication Authentication { private get; set; }

        [Import(typeof(IUserProfileManagement))]
        public IUserProfileManagement UserProfileManagement { private get; set; }

        [Import(typeof(IReferenceData))]
        public IReferenceData ReferenceData { private get; set; }

        [Import(typeof(TeklaPrincipal))]
        public TeklaPrincipal Principal { private get; set; }

        public event EventHandler<ShowDialogEventArgs> ShowLoginDialog;

        public event EventHandler<ShowDialogEventArgs> ShowRegistrationDialog;

        public event EventHandler<ShowDialogEventArgs> ShowRequestNewPasswordDialog;

        public event EventHandler<ShowDialogEventArgs> ShowChangePasswordDialog;

        [CommandHandler("Online.ShowLoginDialog")]
        public void ShowLogin()
        {
            // Each call builds a new view model, so no dialog state carries over between openings.
            Show(ShowLoginDialog, new LoginDialogVM(Authentication, Principal));
        }

        [CommandHandler("Online.ShowRegistrationDialog")]
        public void ShowRegistration()
        {
            Show(ShowRegistrationDialog, new RegistrationDialogVM(UserProfileManagement, Authentication, Principal, ReferenceData));
        }

        [CommandHandler("Online.ShowRequestNewPasswordDialog")]
        public void ShowRequestNewPassword()
        {
            Show(ShowRequestNewPasswordDialog, new RequestNewPasswordDialogVM(UserProfileManagement));
        }

        /// <summary>
        /// A password is changed for the signed-in user; before signing in, the sign-in dialog is shown.
        /// </summary>
        [CommandHandler("Online.ShowChangePasswordDialog")]
        public void ShowChangePassword()
        {
            // Authentication is checked when the command runs, not when the dialog was set up.
            if (Principal.Identity.IsAuthenticated)
                Show(ShowChangePasswordDialog, new PasswordChangeDialogVM(UserProfileManagement));
            else
                ShowLogin();
        }

        /// <summary>
        /// Every dialog request goes through here. A result the view writes into the event
        /// arguments is not read by this class.
        /// </summary>
        private void Show(EventHandler<ShowDialogEventArgs> showDialog, DialogViewModel viewModel)
        {
            showDialog.Raise(this, new ShowDialogEventArgs(viewModel));
        }
    }
}
