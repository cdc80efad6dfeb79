namespace Tekla.Core
{
    using System;
    using System.Drawing;

    /// <summary>
    /// The running Windows version.
    /// </summary>
    internal static class OSVersion
    {
        public static Version Version
        {
            get { return Environment.OSVersion.Version; }
        }

        /// <summary>
        /// True on Windows Vista or later.
        /// </summary>
        public static bool RunningOnVista
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Version.Major >= 6; }
        }
    }

    internal static class ImageExtensions
    {
        /// <summary>
        /// Scales the image to fit inside the size, keeping its aspect ratio. With
        /// getBiggestOrReturnEmptyRect the result has the whole size, the image centred on an
        /// empty background; otherwise it has just the scaled image's size.
        /// </summary>
        public static Bitmap Resize(this Image image, Size size, bool getBiggestOrReturnEmptyRect)
        {
            var ratio = Math.Min((double)size.Width / image.Width, (double)size.Height / image.Height);
            var width = Math.Max(1, (int)(image.Width * ratio));
            var height = Math.Max(1, (int)(image.Height * ratio));
            var target = getBiggestOrReturnEmptyRect ? new Bitmap(size.Width, size.Height) : new Bitmap(width, height);

            using (var graphics = Graphics.FromImage(target))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphics.DrawImage(image, (target.Width - width) / 2, (target.Height - height) / 2, width, height);
            }

            return target;
        }
    }
}
