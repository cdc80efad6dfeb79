/*
 * Square thumbnail sizes as WPF Size values, from 32 to 1024 on each side; ExtraLarge and Maximum
 * are equal.
 */
using System.Windows;

namespace Tekla.WPF.Shell {
    public static class DefaultThumbnailSize {
        public static readonly Size Small = new Size(32, 32);
        public static readonly Size Medium = new Size(96, 96);
        public static readonly Size Large = new Size(256, 256);
        public static readonly Size ExtraLarge = new Size(1024, 1024);
        public static readonly Size Maximum = new Size(1024, 1024);
    }
}
