/*
 * Lays out boards in a single column and paints all of them itself. SetInformation filters the
 * input, sizes the control to the sum of the row heights and invalidates it. OnPaint then walks
 * the same filtered array with a running y, so each board is drawn into its own clipped row.
 * RowHeight is the one rule that both methods use, which keeps the control's height equal to the
 * painted content.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Properties;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// Shows the boards one under another and draws them all itself, so DrawToBitmap gives the
    /// whole picture. Its size follows the Converted* settings: Ccbs and pens take the Ccb height.
    /// </summary>
    public class ColumnControlContainerControl : BoardInformationControlContainer
    {
        private BoardInformation[] boards = new BoardInformation[0];

        public ColumnControlContainerControl()
        {
            // Double buffering avoids flicker, because every row is repainted on each paint.
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public override void SetInformation(BoardInformation[] bi)
        {
            // Null input becomes an empty array. Null boards and boards of Unknown type are
            // dropped, so they take no row and never reach Render.
            boards = (bi ?? new BoardInformation[0]).Where(b => b != null && b.GetInformationType() != BoardInformation.Type.Unknown).ToArray();
            Size = new Size(Settings.Default.ConvertedControlWidth, boards.Sum(b => RowHeight(b)));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = 0;
            foreach (BoardInformation b in boards)
            {
                Rectangle row = new Rectangle(0, y, Width, RowHeight(b));
                // The clip keeps one board's drawing from spilling into the next row.
                e.Graphics.SetClip(row);
                BoardInformationControl.Render(e.Graphics, row, b);
                e.Graphics.ResetClip();
                y += row.Height;
            }
        }

        private static int RowHeight(BoardInformation b)
        {
            return b.GetInformationType() == BoardInformation.Type.Fcb ? Settings.Default.ConvertedFcbControlHeight : Settings.Default.ConvertedCcbControlHeight;
        }
    }
}
