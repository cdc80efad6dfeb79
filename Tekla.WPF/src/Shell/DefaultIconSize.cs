using System.Windows;

namespace Tekla.WPF.Shell {
    /// <summary>
    /// The shell's icon sizes in ascending order: small, large, extra large and jumbo.
    /// </summary>
    public static class DefaultIconSize {
        public static readonly Size Small = new Size(16, 16);
        public static readonly Size Medium = new Size(32, 32);
        public static readonly Size Large = new Size(48, 48);
        public static readonly Size Maximum = new Size(256, 256);
    }
}
