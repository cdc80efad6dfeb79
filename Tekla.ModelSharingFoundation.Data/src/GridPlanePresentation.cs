/*
 * Immutable drawing settings for a grid plane: label font name and size, foreground and background
 * colors, a width and color for each of the normal, highlighted and selected line states, and the
 * FrontBufferLabels flag. Values are stored as given, with no range or null checks.
 */
using System.Drawing;

namespace Tekla.ModelSharingFoundation.Data
{
    public class GridPlanePresentation
    {
        /// <summary>
        /// Eleven positional arguments with neighbouring int and Color pairs; swapping two widths
        /// or two colors still compiles, so check argument order at call sites.
        /// </summary>
        public GridPlanePresentation(string fontName, int fontSize, Color foregroundColor, Color backgroundColor, int normalLineWidth, Color normalLineColor,
            int highlightedLineWidth, Color highlightedLineColor, int selectedLineWidth, Color selectedLineColor, bool frontBufferLabels)
        {
            FontName = fontName;
            FontSize = fontSize;
            this.ForegroundColor = foregroundColor;
            this.BackgroundColor = backgroundColor;
            this.NormalLineWidth = normalLineWidth;
            this.NormalLineColor = normalLineColor;
            this.HighlightedLineWidth = highlightedLineWidth;
            this.HighlightedLineColor = highlightedLineColor;
            this.SelectedLineWidth = selectedLineWidth;
            this.SelectedLineColor = selectedLineColor;
            this.FrontBufferLabels = frontBufferLabels;
        }

        public string FontName { get; private set; }
        public int FontSize { get; private set; }
        public Color ForegroundColor { get; private set; }
        public Color BackgroundColor { get; private set; }

        public int NormalLineWidth { get; private set; }
        public Color NormalLineColor { get; private set; }

        public int HighlightedLineWidth { get; private set; }
        public Color HighlightedLineColor { get; private set; }
        public int SelectedLineWidth { get; private set; }
        public Color SelectedLineColor { get; private set; }

        public bool FrontBufferLabels { get; private set; }
    }
}
