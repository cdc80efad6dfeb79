using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel;

namespace Tekla.Reviewer.UserInterface.Online
{
    /// <summary>
    /// Window to ask user's account level(email, organization).
    /// </summary>
    [SuppressMessage("Microsoft.Hungarian", "HN03:SpuriousEventNames", Justification = "This is a dialog, controller triggers EventArgs")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification="This is a dialog")]
    public class LoginDialog : Window
    {
        /// <summary>
        /// Static constructor to set the DefaultStyleKey for this control.
        /// </summary>
        static LoginDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoginDialog), new FrameworkPropertyMetadata(typeof(LoginDialog)));
        }

        /// <summary>
        /// Close window after button press
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Only a DialogViewModel present when the template is applied gets the close handler;
            // a later DataContext is not wired.
            var dialogVM = this.DataContext as DialogViewModel;
            if (dialogVM != null)
            {
                // The view model asks for closing through this event, so it does not need the
                // window.
                dialogVM.RequestClose += (s, e) => Close();
            }
        }
    }
}
