/*
 * Draws a pen board: after the title, each characteristic is written as a "key: value" cell in a
 * grid that fills the row width from left to right, then downwards.
 */
using System.Drawing;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// Shows the pen's characteristics as "key: value" cells, row by row under the title.
    /// </summary>
    public class PenInformationControl : BoardInformationView<PenInformation>
    {
        private const int CellWidth = 200;
        private const int RowHeight = 16;

        internal static void Render(Graphics g, Rectangle r, PenInformation b)
        {
            BoardInformationControl.RenderTitle(g, r, b);
            if (b.Characteristics == null)
                return;
            // There is always at least one column. For example, r.Width 608 gives 600 / 200 = 3
            // columns.
            int columns = System.Math.Max(1, (r.Width - 8) / CellWidth);
            for (int i = 0; i < b.Characteristics.Length; i++)
            {
                PenInformation.CharacteristicsType c = b.Characteristics[i];
                // With 3 columns, item 4 goes to column 4 % 3 = 1 and row 4 / 3 = 1, that is x =
                // r.X + 204 and y = r.Y + 38.
                g.DrawString(string.Format("{0}: {1}", c.Key, c.Value), Control.DefaultFont, Brushes.Black, r.X + 4 + i % columns * CellWidth, r.Y + 22 + i / columns * RowHeight);
            }
        }
    }
}
