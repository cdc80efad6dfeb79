/*
 * Restricts a TextBox to text that matches the RegEx pattern. Typed characters, the space key and
 * pasted text each build the text the edit would produce, and the edit is blocked when that text
 * does not match.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace Tekla.WPF.Controls
{
    public class RegexTextBox : TextBox
    {
        public RegexTextBox()
        {
            DataObject.AddPastingHandler(this, OnClipboardPaste);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Space is checked here on key down, through the same Validate as other input.
            if (e.Key == Key.Space)
            {
                if (!Validate(this, " "))
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!Validate(this, e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the candidate text: abcd with b and c selected plus input x gives axd, and ab
        /// with the caret at 1 plus x gives axb.
        /// </summary>
        private static bool Validate(RegexTextBox textBox, string newContent)
        {
            string result;
            var selected = !string.IsNullOrEmpty(textBox.SelectedText);

            if (selected)
            {
                var selectionStart = textBox.Text.Substring(0, textBox.SelectionStart);
                var selectionEnd = textBox.Text.Substring(textBox.SelectionStart + textBox.SelectionLength, textBox.Text.Length - (textBox.SelectionStart + textBox.SelectionLength));
                result = selectionStart + newContent + selectionEnd;
            }
            else
            {
                var partialContent = textBox.Text.Substring(0, textBox.CaretIndex);
                var partialContent2 = textBox.Text.Substring(textBox.CaretIndex, textBox.Text.Length - textBox.CaretIndex);
                result = partialContent + newContent + partialContent2;
            }

            // IsMatch succeeds on a match anywhere in the text, so only a pattern anchored with ^
            // and $ constrains the whole value.
            Regex regex = new Regex(textBox.RegEx);

            if (regex.IsMatch(result))
            {
                return true;
            }

            return false;
        }

        private static void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            RegexTextBox textBox = sender as RegexTextBox;
            string isText = e.SourceDataObject.GetData(e.FormatToApply) as string;
            // Pasting non-text or empty data skips the check.
            if (textBox != null && !string.IsNullOrEmpty(isText))
            {
                if (!Validate(textBox, isText))
                {
                    e.CancelCommand();
                }
            }
        }

        public string RegEx
        {
            get { return (string)GetValue(RegExProperty); }
            set { SetValue(RegExProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty pattern, which matches any text, so all input is accepted.
        /// </summary>
        public static readonly DependencyProperty RegExProperty = DependencyProperty.Register("RegEx", typeof(string), typeof(RegexTextBox), new UIPropertyMetadata(string.Empty));


    }
}
