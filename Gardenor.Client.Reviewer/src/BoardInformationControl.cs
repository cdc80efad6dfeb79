/*
 * Create picks a view class from the board's reported information type and gives it the data. The
 * view's OnPaint calls back into Render, which switches on that type again and calls the matching
 * static renderer. Types outside the three handled get no view and draw nothing.
 */
using System.Drawing;
using System.Windows.Forms;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    /// <summary>
    /// Makes the view for a board and draws a board into a rectangle. Views paint themselves with
    /// Render, so a container can draw them without child controls (as when drawn to a bitmap).
    /// </summary>
    public static class BoardInformationControl
    {
        public static Control Create(BoardInformation b)
        {
            switch (b.GetInformationType())
            {
                case BoardInformation.Type.Ccb:
                    return Create(new CcbInformationControl(), (CcbInformation)b);
                case BoardInformation.Type.Fcb:
                    return Create(new FcbInformationControl(), (FcbInformation)b);
                case BoardInformation.Type.Pen:
                    return Create(new PenInformationControl(), (PenInformation)b);
                default:
                    return null;
            }
        }

        public static void Render(Graphics g, Rectangle r, BoardInformation b)
        {
            switch (b.GetInformationType())
            {
                case BoardInformation.Type.Ccb:
                    CcbInformationControl.Render(g, r, (CcbInformation)b);
                    break;
                case BoardInformation.Type.Fcb:
                    FcbInformationControl.Render(g, r, (FcbInformation)b);
                    break;
                case BoardInformation.Type.Pen:
                    PenInformationControl.Render(g, r, (PenInformation)b);
                    break;
            }
        }

        /// <summary>
        /// The frame and the title line (device ID, SN, version) every board view starts with.
        /// </summary>
        internal static void RenderTitle(Graphics g, Rectangle r, BoardInformation b)
        {
            // Width and height are reduced by one because DrawRectangle covers one pixel more than
            // the given size, which would put the right and bottom edges outside r.
            g.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width - 1, r.Height - 1);
            // The bold font is built from the default control font and disposed right after the
            // title is drawn.
            using (Font bold = new Font(Control.DefaultFont, FontStyle.Bold))
            {
                g.DrawString(string.Format("{0}    SN: {1}    Version: {2}", b.DeviceID, b.SN, b.Version), bold, Brushes.Black, r.X + 4, r.Y + 4);
            }
        }

        private static Control Create<T>(BoardInformationView<T> view, T b) where T : BoardInformation
        {
            view.SetInformation(b);
            return view;
        }
    }

    public abstract class BoardInformationView<T> : Control, IBoardInformationControl<T> where T : BoardInformation
    {
        private T information;

        protected BoardInformationView()
        {
            // Double buffering avoids flicker, and ResizeRedraw repaints the whole view on resize,
            // since all drawing is sized to ClientRectangle.
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
        }

        public void SetInformation(T value)
        {
            information = value;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // With no information yet, only the background is painted. Render chooses the renderer
            // from the board's reported type, not from T.
            if (information != null)
                BoardInformationControl.Render(e.Graphics, ClientRectangle, information);
        }
    }
}
