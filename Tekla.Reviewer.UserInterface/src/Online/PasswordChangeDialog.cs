/*
 * Hosts a password-change window whose template supplies three password boxes. When the template
 * is applied, each box's PasswordChanged event copies its text into the matching property of the
 * PasswordChangeDialogVM in DataContext, and that view model's RequestClose event closes the
 * window. Separately, whenever DataContext becomes a DialogViewModel, binding validation errors
 * inside the window are routed to its OnValidationError. The password wiring reads DataContext
 * only inside OnApplyTemplate, so a view model set after the template is applied receives no
 * password values.
 */
namespace Tekla.Reviewer.UserInterface.Online
{
	using System.Windows;
	using System.Windows.Controls;

	using Tekla.Reviewer.ViewModel.Online;

	/// <summary>
	/// Dialog for changing password.
	/// </summary>
	[TemplatePart(Name = NewPasswordBoxName, Type = typeof(PasswordBox))]
	[TemplatePart(Name = OldPasswordBoxName, Type = typeof(PasswordBox))]
	[TemplatePart(Name = RepeatPasswordBoxName, Type = typeof(PasswordBox))]
	public class PasswordChangeDialog : Window
	{
		/// <summary>
		/// These are the names the template must give its parts; if any one of the three is
		/// missing, none of the boxes is synced.
		/// </summary>
		private const string NewPasswordBoxName = "PART_NewPassword";
		private const string OldPasswordBoxName = "PART_OldPassword";
		private const string RepeatPasswordBoxName = "PART_RepeatPassword";

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordChangeDialog"/> class.
		/// </summary>
		public PasswordChangeDialog()
		{
			// Subscribing in the instance constructor catches the first DataContext assignment,
			// including one made by the caller right after construction.
			this.DataContextChanged += OnDataContextChanged;
		}

		static PasswordChangeDialog()
		{
			// Points the default style lookup at this type, so the window takes its template from
			// the style keyed by PasswordChangeDialog instead of the Window style.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(PasswordChangeDialog),
				new FrameworkPropertyMetadata(typeof(PasswordChangeDialog)));
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var passwordChangeInfo = this.DataContext as PasswordChangeDialogVM;

			if (passwordChangeInfo != null)
			{
				passwordChangeInfo.RequestClose += (s, e) => Close();

				var oldPassword = this.Template.FindName(OldPasswordBoxName, this) as PasswordBox;
				var newPassword = this.Template.FindName(NewPasswordBoxName, this) as PasswordBox;
				var repeatPassword = this.Template.FindName(RepeatPasswordBoxName, this) as PasswordBox;
				
				if (newPassword != null && oldPassword != null && repeatPassword != null)
				{
					// PasswordBox.Password is not a dependency property and cannot be bound, so
					// each box pushes its text into the view model on every change.
					newPassword.PasswordChanged += (s, e) => { passwordChangeInfo.NewPassword = newPassword.Password; };
					oldPassword.PasswordChanged += (s, e) => { passwordChangeInfo.OldPassword = oldPassword.Password; };
					repeatPassword.PasswordChanged += (s, e) => { passwordChangeInfo.RepeatedPassword = repeatPassword.Password; };
				}
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var vm = e.NewValue as Reviewer.ViewModel.DialogViewModel;

			if (vm != null)
			{
				// Validation.ErrorEvent is routed, so one handler on the window receives the
				// errors raised by bindings on any element inside it.
				this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(vm.OnValidationError));
			}
		}
	}
}
