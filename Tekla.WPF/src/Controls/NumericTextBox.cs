/*
 * Restricts a TextBox to numbers within Min and Max and lets the arrow and page keys step the
 * value. Typed and pasted text both go through Validate, which builds the text the insertion would
 * produce. That text is accepted only if it parses as a double in range or is a lone sign or
 * separator. Out-of-range input is rejected, and SetText writes the nearest bound in its place.
 * Key steps are clamped by Limit and written by SetText, which formats through the Text binding's
 * converter when there is one.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System;

namespace Tekla.WPF.Controls
{
    public class NumericTextBox : TextBox
    {
        /// <summary>
        /// Identifies the Step dependency property.
        /// </summary>
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(NumericTextBox), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Identifies the Min dependency property.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(NumericTextBox), new UIPropertyMetadata(double.MinValue));

        /// <summary>
        /// Identifies the Max dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(NumericTextBox), new UIPropertyMetadata(double.MaxValue));

        public NumericTextBox()
        {
            DataObject.AddPastingHandler(this, OnClipboardPaste);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!Validate(this, e.Text))
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            double result;
            // Keys are intercepted only while the current text parses; otherwise every key keeps
            // its normal behaviour.
            if (!double.TryParse(Text, out result))
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:    //up
                    // Up adds Step, Shift+Up adds ten steps and Page Up a hundred; with Step 0.5
                    // and text 2, Shift+Up gives 7. Shift counts only when it is the sole
                    // modifier, since Modifiers is compared for equality.
                    result += (Keyboard.Modifiers == ModifierKeys.Shift) ? Step * 10 : Step;
                    break;
                case Key.Down:    //down
                    result -= (Keyboard.Modifiers == ModifierKeys.Shift) ? Step * 10 : Step;
                    break;
                case Key.Prior:    //page up 
                    result += Step * 100;
                    break;
                case Key.Next:    //page down 
                    result -= Step * 100;
                    break;
                case Key.Right:    //right 
                    return;
                default:
                    return;
            }

            Limit(this, ref result);
            SetText(this, result);
        }

        private static void SetText(NumericTextBox textBox, double result)
        {

            if (BindingOperations.IsDataBound(textBox, TextBox.TextProperty))
            {
                try
                {
                    Binding binding = BindingOperations.GetBinding(textBox, TextBox.TextProperty);
                    // When Text is bound, the value is formatted through the binding's converter;
                    // if there is no converter or it throws, the catch falls back to plain
                    // ToString.
                    textBox.Text = (string)binding.Converter.Convert(result, null, binding.ConverterParameter, binding.ConverterCulture);
                }
                catch
                {
                    textBox.Text = result.ToString();
                }
            }
            else
            {
                textBox.Text = result.ToString();
            }
            // Moves the caret to the end of the new text.
            textBox.CaretIndex = textBox.Text.Length > 0 ? textBox.Text.Length : 0;
        }

        /// <summary>
        /// Clamps number into Min..Max and returns false when it had to change it, which Validate
        /// treats as a rejection.
        /// </summary>
        private static bool Limit(NumericTextBox textBox, ref double number)
        {
            if (number < textBox.Min)
            {
                number = textBox.Min;
                return false;
            }
            if (number > textBox.Max)
            {
                number = textBox.Max;
                return false;
            }
            return true;
        }

        private static bool Validate(NumericTextBox textBox, string newContent)
        {
            string result;
            var selected = !string.IsNullOrEmpty(textBox.SelectedText);

            if (selected)
            {
                // The candidate text replaces the selection or inserts at the caret; text 12 with
                // the caret at 1 and input 5 gives 152.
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

            // Lets through an empty result or a lone sign, comma or dot, so the user can begin a
            // number that doesn't parse yet.
            var regex = new Regex("^([-+,.]?)$");
            if (regex.IsMatch(result))
            {
                return true;
            }

            double number;
            if (!double.TryParse(result, out number))
            {
                return false;
            }

            // A non-negative entry below Min is accepted so further digits can follow. Any other
            // out-of-range entry is rejected, but the text is set to the nearest bound. With
            // Max 100, typing "0" after "50" shows "100".
            if (number >= 0 && number < textBox.Min)
            {
                return true;
            }
            if (!Limit(textBox, ref number))
            {
                SetText(textBox, number);
                return false;
            }

            return true;
        }

        private static void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            NumericTextBox textBox = sender as NumericTextBox;
            string isText = e.SourceDataObject.GetData(e.FormatToApply) as string;
            // Only non-empty string data is checked, and the paste is cancelled when the text it
            // would produce fails Validate.
            if (textBox != null && !string.IsNullOrEmpty(isText))
            {
                if (!Validate(textBox, isText))
                {
                    e.CancelCommand();
                }
            }
        }

        /// <summary>
        /// Defaults to 0, so the step keys leave the value unchanged until Step is set.
        /// </summary>
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
    }
}
