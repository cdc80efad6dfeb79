using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Icon = System.Drawing.Icon;
using Math = System.Math;

namespace Tekla.WPF.Shell {
    public static class Extensions {
        /// <summary>
        /// Resize the image to the specified width and height.
        /// </summary>
        /// <param name="bitmap">The image to resize.</param>
        /// <param name="size">The size of the resulting image.</param>
        /// <param name="padding">The extra padding which should be applied around the image.</param>
        /// <param name="ignoreAspectRatio">True if the aspect ratio should be ignored; false otherwise.</param>
        /// <returns>The resized image</returns>
        public static Bitmap Resize(this Image bitmap, Size size, int padding = 0, bool ignoreAspectRatio = false) {
            // The caller owns the returned bitmap and must dispose it.
            var target = new Bitmap(size.Width, size.Height);

            using(var graphic = Graphics.FromImage(target)) {
                graphic.InterpolationMode = InterpolationMode.High;

                if(ignoreAspectRatio) {
                    graphic.DrawImage(bitmap, 0, 0, size.Width, size.Height);
                } else {
                    // Example: a 64x32 image into 48x48 with padding 2. The ratios are 0.75 and
                    // 1.5, so 0.75 is used. The scaled size is 48x24, minus 4 gives 44x20, drawn
                    // at (2,14).
                    var ratioX = (double)size.Width / bitmap.Width;
                    var ratioY = (double)size.Height / bitmap.Height;
                    var ratio = Math.Min(ratioX, ratioY);

                    // Padding is taken off both sides after scaling and clamped at zero, so a
                    // large padding yields an empty draw rather than a negative size.
                    var newWidth = Math.Max(0, (int)(bitmap.Width * ratio) - padding * 2);
                    var newHeight = Math.Max(0, (int)(bitmap.Height * ratio) - padding * 2);

                    var posX = (size.Width - newWidth) / 2;
                    var posY = (size.Height - newHeight) / 2;

                    graphic.DrawImage(bitmap, posX, posY, newWidth, newHeight);
                }
            }

            return target;
        }

        /// <summary>
        /// Converts a System.Drawing.Bitmap into a WPF BitmapSource.
        /// </summary>
        /// <param name="bitmap">The bitmap which should be converted.</param>
        /// <returns>The resulting BitmapSource.</returns>
        public static BitmapSource ToBitmapSource(this Bitmap bitmap) {
            // GetHbitmap creates a GDI handle the caller must free. The finally block deletes it
            // even if the conversion throws.
            var handle = bitmap.GetHbitmap();

            try {
                return Imaging.CreateBitmapSourceFromHBitmap(handle, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            } finally { NativeMethods.DeleteObject(handle); }
        }

        /// <summary>
        /// Converts the provided System.Drawing.Icon into a <see cref="ImageSource"/>.
        /// </summary>
        /// <param name="icon">The icon which should be converted.</param>
        /// <returns>The requested <see cref="ImageSource"/>.</returns>
        public static ImageSource ToImageSource(this Icon icon) {
            return icon.ToBitmap().ToBitmapSource();
        }
    }
}
