/*
 * Create and load methods return integer cursor ids for SetCursor; ViewportOpenGL stores the last
 * id and reapplies it when its native window is created.
 */
using System.Collections.Generic;
using System.Drawing;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Wpf
{
  public interface IViewportCursor
  {
    void SetCursor(int cursorId);
    int CreateCursorFromBitmap(int hotSpotX, int hotSpotY, Bitmap bitmap, int colorKeyRed, int colorKeyGreen, int colorKeyBlue);
    int LoadCursor(string fileName);
    int CreateCursor(BitmapCursor bitmapCursor);
    void SetCustomCursorLines(IEnumerable<Segment3> customCursorLines);
  }
}
