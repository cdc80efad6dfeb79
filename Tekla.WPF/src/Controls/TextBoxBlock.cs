using System.ComponentModel;
using System.Windows;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Provides a <see cref="System.Windows.Controls.TextBox"/> that allows cancellation and does not look like a <see cref="System.Windows.Controls.TextBox"/> until you click it.
    /// </summary>
    [Description("TextBox that looks like a label until you click it.")]
    [Category("Controls")]
    public class TextBoxBlock : TransactionalTextBox
    {
        static TextBoxBlock()
            {
            // With this key, WPF looks up a style keyed to TextBoxBlock instead of inheriting the
            // TextBox look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxBlock), new FrameworkPropertyMetadata(typeof(TextBoxBlock)));
            }

        #region Constructors
        public TextBoxBlock()
            {
            }
        #endregion
    }
}
