/*
 * Supplies a WPF window whose look comes from a style keyed to its own type. When the template is
 * applied, a RegistrationDialogVM data context gets its RequestClose event wired to close the
 * window, and each password box copies its text into the view model on every change. Separately,
 * whenever the data context becomes a DialogViewModel, binding validation errors bubbling up from
 * child elements are routed to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel.Online;

namespace Tekla.Reviewer.UserInterface.Online
{
    [TemplatePart(Name = PasswordName, Type = typeof(PasswordBox))]
    [TemplatePart(Name = RepeatPasswordName, Type = typeof(PasswordBox))]
    public class RegistrationDialog : Window
    {
        private const string PasswordName = "PART_Password";
        private const string RepeatPasswordName = "PART_RepeatPassword";
        static RegistrationDialog()
        {
            // Points the default style key at this type, so the theme template used must supply
            // both PART_ password boxes.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RegistrationDialog), new FrameworkPropertyMetadata(typeof(RegistrationDialog)));
        }

        public RegistrationDialog()
        {
            DataContextChanged += OnDataContextChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // DataContext must already be set when the template applies; otherwise no close or
            // password wiring happens.
            if (DataContext is RegistrationDialogVM userProfile)
            {
                RegistrationDialogVM copy = userProfile;
                copy.RequestClose += (s, e) => Close();
                // Both parts must be found as PasswordBox, or neither handler is attached.
                if (Template.FindName(PasswordName, this) is PasswordBox password && Template.FindName(RepeatPasswordName, this) is PasswordBox confirmPassword)
                {
                    password.PasswordChanged += (s, e) => userProfile.Password = password.Password;
                    confirmPassword.PasswordChanged += (s, e) => userProfile.RepeatPassword = confirmPassword.Password;
                }
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ViewModel.DialogViewModel viewModel)
            {
                AddHandler(System.Windows.Controls.Validation.ErrorEvent, new RoutedEventHandler(viewModel.OnValidationError));
            }
        }
    }
}
