/*
 * Builds a WPF Cursor from a System.Drawing bitmap by writing a one-image .cur file into a memory
 * stream and passing that stream to the Cursor constructor. The pixels are stored as 32-bit values
 * with an all-zero AND mask.
 */
using System.Drawing;
using System.IO;
using System.Windows.Input;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WPF
{
    /// <summary>
    /// Makes WPF cursors from bitmaps by writing them as a cursor (.cur) file in memory.
    /// </summary>
    public static class CursorHandler
    {
        public static Cursor CreateCursor(Bitmap bitmap, int hotSpotX, int hotSpotY)
        {
            int width = bitmap.Width, height = bitmap.Height;
            // AND mask rows are one bit per pixel, padded to 4 bytes. A 32 by 32 bitmap gives 4
            // bytes a row and 128 bytes in all, so imageSize is 40 + 4096 + 128 = 4264.
            int maskSize = (width + 31) / 32 * 4 * height;
            int imageSize = 40 + width * height * 4 + maskSize;
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            // Cursor directory with one entry, then the image as a 32-bit DIB with its AND mask.
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)width);
            writer.Write((byte)height);
            writer.Write((short)0);
            writer.Write((short)hotSpotX);
            writer.Write((short)hotSpotY);
            writer.Write(imageSize);
            // The image starts at offset 22: the 6-byte header plus the one 16-byte directory
            // entry.
            writer.Write(22);
            writer.Write(40);
            writer.Write(width);
            writer.Write(height * 2);
            writer.Write((short)1);
            writer.Write((short)32);
            writer.Write(0);
            writer.Write(width * height * 4 + maskSize);
            writer.Write(new byte[16]);
            // Rows are written bottom-up, as a DIB expects. Each ToArgb value written
            // little-endian lands as B, G, R, A.
            for (int y = height - 1; y >= 0; y--)
            {
                for (int x = 0; x < width; x++)
                {
                    writer.Write(bitmap.GetPixel(x, y).ToArgb());
                }
            }

            writer.Write(new byte[maskSize]);
            writer.Flush();
            stream.Position = 0;
            return new Cursor(stream);
        }
    }
}
