using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.ViewModel.Online;

namespace Tekla.Reviewer.UserInterface.Online
{
    /// <summary>
    /// Login form that is shown if user is not logged in at startup.
    /// </summary>
    [Export(typeof(LoginForm))]
    [TemplatePart(Name = PasswordBoxName, Type = typeof(PasswordBox))]
    internal class LoginForm : Control
    {
        const string PasswordBoxName = "PART_PasswordTextBox";

        static LoginForm()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LoginForm), new FrameworkPropertyMetadata(typeof(LoginForm)));
        }

        public LoginForm()
        {
            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }

        /// <summary>
        /// Template is ready to be applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            {
                base.OnApplyTemplate();

                var loginDialogVM = this.DataContext as LoginDialogVM;
                var passwordBox = Template.FindName(PasswordBoxName, this) as PasswordBox;
                // Both the LoginDialogVM and the password box must exist when the template is
                // applied; otherwise the password is never passed on.
                if (loginDialogVM != null && passwordBox != null)
                {
                    // Password box can not be databinded for security reasons
                    passwordBox.PasswordChanged += (s, e) =>
                        {
                            // Pushed on every change, so the view model always holds the current
                            // box contents.
                            loginDialogVM.Password = passwordBox.Password;
                        };
                }
            }
        }

        /// <summary>
        /// Routes validation errors raised inside this form to the view model; each new
        /// DialogViewModel adds another handler, and none is removed.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Check if data context is DialogViewModel and give it error event
            var dataContext = e.NewValue as DialogViewModel;
            if (dataContext != null)
            {
                this.AddHandler(System.Windows.Controls.Validation.ErrorEvent, new RoutedEventHandler(dataContext.OnValidationError));
            }
        }
    }
}
