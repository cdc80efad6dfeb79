/*
 * Draws an Fcb row from left to right: the title, a grey image box of fixed width, a plot box that
 * takes whatever width is left, and a text column of fixed width. RenderImage builds a 24-bit
 * bitmap from the one-byte-per-pixel image and scales it into its box. RenderCurve maps byte
 * values onto the plot, and Hex formats byte arrays for the text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// Shows an Fcb: its grey image on the left, the active (blue) and reference (grey) brightness
    /// curves in the middle and its other values as text on the right.
    /// </summary>
    public class FcbInformationControl : BoardInformationView<FcbInformation>
    {
        private const int ImageWidth = 200;
        private const int TextWidth = 190;

        internal static void Render(Graphics g, Rectangle r, FcbInformation b)
        {
            BoardInformationControl.RenderTitle(g, r, b);
            // The boxes start 22 pixels below the row top and keep a 4-pixel margin at the bottom.
            Rectangle imageBox = new Rectangle(r.X + 4, r.Y + 22, ImageWidth, r.Height - 26);
            // The plot takes the width left after the image, the text and 24 pixels of gaps. For
            // example, r.Width 800 gives 800 - 200 - 190 - 24 = 386, so the parts use 4 + 200 + 8
            // + 386 + 8 + 190 = 796 pixels.
            Rectangle plot = new Rectangle(imageBox.Right + 8, imageBox.Y, r.Width - ImageWidth - TextWidth - 24, imageBox.Height);
            RenderImage(g, imageBox, b);
            g.DrawRectangle(Pens.LightGray, plot);
            RenderCurve(g, plot, b.ReferenceBrightness, Pens.Gray);
            // The active curve is drawn second, so blue lies over grey where the two curves meet.
            RenderCurve(g, plot, b.ActiveBrightness, Pens.Blue);

            string text = string.Format("Image: {0} x {1}\nState: {2}\nEdges: {3} - {4}\nStart row: {5}\nExposure: {6} (default {7})\nAuto exposure: {8}\nAuto position: {9}\nPosition/width: {10}\nTouch code: {11}",
                b.ImageSize.Width, b.ImageSize.Height, b.CurrentState, b.LeftEdge, b.RightEdge, b.StartRow, b.CurrentExposure, b.DefaultExposure,
                b.IsAutoExposure, b.IsAutoActivePosition, Hex(b.ActivePositionAndWidth), Hex(b.TouchCode));
            g.DrawString(text, Control.DefaultFont, Brushes.Black, new RectangleF(plot.Right + 8, plot.Y, TextWidth, plot.Height));
        }

        private static void RenderImage(Graphics g, Rectangle box, FcbInformation b)
        {
            int w = b.ImageSize.Width, h = b.ImageSize.Height;
            // The image array must hold exactly one byte per pixel; otherwise a placeholder box is
            // drawn.
            if (b.ImageArray == null || w == 0 || h == 0 || b.ImageArray.Length != w * h)
            {
                g.DrawRectangle(Pens.LightGray, box);
                g.DrawString("No image", Control.DefaultFont, Brushes.Gray, box.X + 4, box.Y + 4);
                return;
            }
            using (Bitmap bitmap = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                // The row buffer is one full stride long, so the padding bytes past 3 * w stay
                // zero.
                byte[] row = new byte[data.Stride];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                        row[3 * x] = row[3 * x + 1] = row[3 * x + 2] = b.ImageArray[y * w + x];
                    // Each row is copied to its own stride offset in the locked bitmap memory.
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
                }
                bitmap.UnlockBits(data);
                // The smaller of the two ratios keeps the aspect ratio. A 100 x 50 image in a 200
                // x 150 box gets min(2, 3) = 2 and is drawn at 200 x 100.
                float scale = Math.Min((float)box.Width / w, (float)box.Height / h);
                // Nearest neighbour keeps enlarged pixels as sharp blocks instead of blending
                // them.
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                g.DrawImage(bitmap, box.X, box.Y, w * scale, h * scale);
            }
        }

        /// <summary>
        /// Values 0-255 from the bottom to the top of the plot, spread over its width.
        /// </summary>
        private static void RenderCurve(Graphics g, Rectangle plot, byte[] values, Pen pen)
        {
            // DrawLines needs at least two points.
            if (values == null || values.Length < 2)
                return;
            // Point i sits at i / (n - 1) of the width. With three values and a width of 100, the
            // x values are 0, 50 and 100. A value of 255 lands on the top edge and 0 on the bottom
            // edge.
            PointF[] points = values.Select((v, i) => new PointF(plot.X + (float)i * plot.Width / (values.Length - 1), plot.Bottom - (float)v * plot.Height / 255)).ToArray();
            g.DrawLines(pen, points);
        }

        private static string Hex(byte[] values)
        {
            // For example, {0x1A, 0x02} gives "1A 02", and null gives "-".
            return values == null ? "-" : BitConverter.ToString(values).Replace('-', ' ');
        }
    }
}
