using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    /// Window to indicate progress of operations.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        private const double MessageBorder = 10;

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressDialog(string message, Task task, Progress progress, CancellationTokenSource cancellationTokenSource)
        {
            InitializeComponent();

            //Set message text and resize this form to fit message
            var width = MeasureTextWidth(Message, message) + MessageBorder;
            // The window only grows to fit the message, never below its designed width.
            this.Width = width <= this.Width ? this.Width : width;
            Message.Text = message;

            // close when task finishes
            if (task != null)
                Tekla.Async.ContinueInCurrentContext(task, t => Close());

            // set up progress updater
            if (progress != null && progress.CanReportProgress)
                progress.ProgressChanged += (s, e) => this.Progress.Value = e.ProgressPercentage;
            else
                this.Progress.Visibility = Visibility.Collapsed;

            // cancellable or not
            if (cancellationTokenSource != null)
                CancelButton.Click += (s, e) => { cancellationTokenSource.Cancel(); if (task==null) {this.Close(); } };
            else
                CancelButton.Visibility = Visibility.Collapsed;

            // Set owner
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Computes normal text width.
        /// <remarks>See Also: http://stackoverflow.com/questions/3446518/how-to-measure-height-and-width-for-displaying-a-string</remarks>
        /// </summary>
        /// <param name="textblock">Text block containing style information.</param>
        /// <param name="text">Text to compute.</param>
        /// <returns></returns>
        private double MeasureTextWidth(TextBlock textblock, string text)
        {
            Typeface tf = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            GlyphTypeface face;
            double textWidth = 0;
            if (!tf.TryGetGlyphTypeface(out face))
            {
                // We cannot create the exact Glyph to measure text. Just calcualate a crude estimate.
                textWidth = text.Length * 0.5;
            }
            else
            {
                foreach (char c in text)
                {
                    if (face.CharacterToGlyphMap.ContainsKey(c))
                    {
                        ushort index = face.CharacterToGlyphMap[c];
                        textWidth += face.AdvanceWidths[index];
                    }
                    else
                    {
                        // Characters missing from the font count as one em each.
                        textWidth += 1;
                    }
                }
            }
            // Advance widths are in em units, so multiplying by the font size gives
            // device-independent pixels.
            return textWidth * textblock.FontSize;
        }        
    }
}
