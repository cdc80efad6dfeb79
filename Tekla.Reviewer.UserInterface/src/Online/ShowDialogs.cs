/*
 * Shows the online account and licence dialogs when the view models ask for them. Once composition
 * has set DialogActivator and License, OnImportsSatisfied subscribes a handler to each of their
 * show events. Each handler builds a modal window bound to the view model in the event arguments,
 * shows it over the main window and writes its result back into those arguments for the raiser to
 * read.
 */
namespace Tekla.Reviewer.UserInterface.Online
{
  using System.ComponentModel.Composition;
  using System.Windows;
  
  using Tekla.Reviewer.ViewModel.Online;
  using Tekla.WPF.Composition;

  using LicenseViewModel = Tekla.Reviewer.ViewModel.Online.License;

  [SystemComponent]
  internal sealed class ShowDialogs : IPartImportsSatisfiedNotification
  {
    /// <summary>
    /// Subscribing here, not in a constructor, relies on composition setting both imported
    /// properties before it calls this method.
    /// </summary>
    public void OnImportsSatisfied()
    {
      DialogActivator.ShowLoginDialog += ActivateLoginDialog;
      DialogActivator.ShowRegistrationDialog += ActivateRegistrationDialog;
      DialogActivator.ShowRequestNewPasswordDialog += ActivateRequestNewPasswordDialog;
      DialogActivator.ShowChangePasswordDialog += ActivateChangePasswordDialog;
      License.ShowEvaluationDialog += ShowEvaluationDialog;
    }

    /// <summary>
    /// These handlers are static, so the event delegates hold no reference to this instance.
    /// </summary>
    private static void ActivateLoginDialog(object sender, ShowDialogEventArgs e)
    {
      // Owner with CenterOwner centres the dialog on the main window and keeps it in front of that
      // window, while ShowInTaskbar keeps it out of the taskbar.
      var window = new LoginDialog
      {
        ShowInTaskbar = false,
        DataContext = e.ViewModel,
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };
      // ShowDialog blocks until the window closes and returns a nullable bool, which the raiser
      // reads from e.Result after the event returns.
      e.Result = window.ShowDialog();
    }

    private static void ActivateRegistrationDialog(object sender, ShowDialogEventArgs e)
    {
      var window = new RegistrationDialog
      {
        ShowInTaskbar = false,
        DataContext = e.ViewModel,
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };
      e.Result = window.ShowDialog();
    }

    private static void ActivateRequestNewPasswordDialog(object sender, ShowDialogEventArgs e)
    {
      var window = new RequestNewPasswordDialog
      {
        ShowInTaskbar = false,
        DataContext = e.ViewModel,
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };
      e.Result = window.ShowDialog();
    }

    private static void ActivateChangePasswordDialog(object sender, ShowDialogEventArgs e)
    {
      var window = new PasswordChangeDialog
      {
        ShowInTaskbar = false,
        DataContext = e.ViewModel,
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };
      e.Result = window.ShowDialog();
    }

    private static void ShowEvaluationDialog(object sender, ShowDialogEventArgs e)
    {
      var window = new EvaluationDialog
      {
        DataContext = e.ViewModel,
        ShowInTaskbar = false,
        Owner = Application.Current.MainWindow,
        WindowStartupLocation = WindowStartupLocation.CenterOwner
      };      
      e.Result = window.ShowDialog();
    }

    [Import(typeof(LicenseViewModel))]
    internal LicenseViewModel License { private get; set; }

    [Import(typeof(DialogActivator))]
    internal DialogActivator DialogActivator { private get; set; }
  }
}
