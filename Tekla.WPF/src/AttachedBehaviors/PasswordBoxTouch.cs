/*
 * Pairs a PasswordBox with a TextBox that stands in for it. When the password box loses keyboard
 * focus, the text box is shown. When the text box gets focus, it collapses itself and passes focus
 * back to the password box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tekla.WPF.AttachedBehaviors
{
    public static class PasswordBoxTouch
    {
        public static readonly DependencyProperty PasswordBoxTouchOskProperty =
            DependencyProperty.RegisterAttached("PasswordBoxTouchOsk", typeof(TextBox),
                typeof(PasswordBoxTouch), new FrameworkPropertyMetadata(null, OnPasswordBoxTouchOskChanged));

        public static TextBox GetPasswordBoxTouchOsk(DependencyObject dependencyObject)
        {
            return (TextBox)dependencyObject.GetValue(PasswordBoxTouchOskProperty);
        }

        public static void SetPasswordBoxTouchOsk(DependencyObject dependencyObject, TextBox value)
        {
            dependencyObject.SetValue(PasswordBoxTouchOskProperty, value);
        }

        /// <summary>
        /// Runs on each change of the property. The cast requires the attached element to be a
        /// PasswordBox, and a null TextBox adds no handlers.
        /// </summary>
        private static void OnPasswordBoxTouchOskChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = (PasswordBox)dependencyObject;
            var textBox = GetPasswordBoxTouchOsk(passwordBox);

            if (passwordBox is not null && textBox is not null)
            {
                passwordBox.LostKeyboardFocus += (ss, ee) => { textBox.Visibility = Visibility.Visible; };
                textBox.GotFocus += (ss, ee) =>
                {
                    textBox.Visibility = Visibility.Collapsed;

                    passwordBox.Focus();
                };
            }
        }
    }
}
