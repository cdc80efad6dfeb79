/*
 * Draws a Ccb board: Render only calls BoardInformationControl.RenderTitle, so its row shows the
 * title and nothing more.
 */
using System.Drawing;
using Gardenor.Client.Reviewer.Structure;

namespace Gardenor.Client.Reviewer
{
    public class CcbInformationControl : BoardInformationView<CcbInformation>
    {
        internal static void Render(Graphics g, Rectangle r, CcbInformation b)
        {
            BoardInformationControl.RenderTitle(g, r, b);
        }
    }
}
