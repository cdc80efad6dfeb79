using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;
using Icon = System.Drawing.Icon;
using Point = System.Windows.Point;

namespace Tekla.WPF.Shell {
    /// <summary>
    /// Helper type for invoking shell APIs and retrieving associated resources.
    /// </summary>
    public static class Shell {
        /// <summary>
        /// Executes the specified <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">The name of the file to execute.</param>
        /// <param name="verb">The parameter describing the action associated with the operation to be performed.</param>
        /// <returns>Value indicating if invocation was successful.</returns>
        public static bool Execute(string fileName, string verb) {
            // InvokeIDList lets verbs from shell context-menu handlers run, not just registry
            // verbs. NoErrorUI suppresses shell error dialogs, so failure shows only as a false
            // return.
            return NativeMethods.ShellExecuteEx(
                new NativeMethods.ShellExecuteInfo {
                    File = fileName,
                    Verb = verb,
                    Show = NativeMethods.ShowCommand.Show,
                    Flags = NativeMethods.ExecuteFlags.InvokeIDList | NativeMethods.ExecuteFlags.NoErrorUI
                }
            );
        }

        /// <summary>
        /// Executes the specified <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">The name of the file to execute.</param>
        /// <param name="verb">The parameter describing the action associated with the operation to be performed.</param>
        /// <param name="directory">The working directory in which to execute the specified file.</param>
        /// <returns>Value indicating if invocation was successful.</returns>
        public static bool Execute(string fileName, string verb, string directory) {
            return NativeMethods.ShellExecuteEx(
                new NativeMethods.ShellExecuteInfo {
                    File = fileName,
                    Verb = verb,
                    Show = NativeMethods.ShowCommand.Show,
                    Directory = directory,
                    Flags = NativeMethods.ExecuteFlags.InvokeIDList | NativeMethods.ExecuteFlags.NoErrorUI
                }
            );
        }

        /// <summary>
        /// Executes the specified <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">The name of the file to execute.</param>
        /// <param name="verb">The parameter describing the action associated with the operation to be performed.</param>
        /// <param name="directory">The working directory in which to execute the specified file.</param>
        /// <param name="parameters">The parameters to supply for the specified file.</param>
        /// <returns>Value indicating if invocation was successful.</returns>
        public static bool Execute(string fileName, string verb, string directory, string parameters) {
            return NativeMethods.ShellExecuteEx(
                new NativeMethods.ShellExecuteInfo {
                    File = fileName,
                    Verb = verb,
                    Show = NativeMethods.ShowCommand.Show,
                    Directory = directory,
                    Parameters = parameters,
                    Flags = NativeMethods.ExecuteFlags.InvokeIDList | NativeMethods.ExecuteFlags.NoErrorUI
                }
            );
        }

        /// <summary>
        /// Returns the type name for a file extension.
        /// </summary>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns>The type name for the provided file extension.</returns>
        public static string GetFileExtensionDescription(string fileExtension) {
            NativeMethods.ShellFileInfo shellFileInfo;
            shellFileInfo = default(NativeMethods.ShellFileInfo);

            // A zero return means the shell could not describe the extension. That case, and a
            // missing type name, both become an empty string.
            return NativeMethods.SHGetFileInfo(
                fileExtension,
                0,
                ref shellFileInfo,
                NativeMethods.ShellFileInfo.Size,
                NativeMethods.FileInfoFlags.TypeName | NativeMethods.FileInfoFlags.UseFileAttributes
            ) != IntPtr.Zero
                ? (shellFileInfo.TypeName ?? string.Empty).Trim()
                : string.Empty;
        }

        /// <summary>
        /// Returns the shell icon for a file extension.
        /// </summary>
        /// <param name="path">The path of the file for which to get the shell icon.</param>
        /// <param name="size">The size of the icon image.</param>
        public static BitmapSource GetFileIcon(string path, int size) {
            // Thresholds are checked from smallest to largest, and a size equal to a width uses
            // that tier. Only sizes above the Large width reach the jumbo path, the only one whose
            // cache key includes the size.
            if(size <= DefaultIconSize.Small.Width) return GetSmallFileIcon(path);
            if(size <= DefaultIconSize.Medium.Width) return GetLargeFileIcon(path);
            if(size <= DefaultIconSize.Large.Width) return GetExtraLargeFileIcon(path);
            return GetJumboFileIcon(path, size);
        }

        /// <summary>
        /// Gets small file icons.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <returns>The icon object.</returns>
        static BitmapSource GetSmallFileIcon(string path) {
            // The icon and its intermediate bitmap are disposed once copied into a BitmapSource.
            // Only that copy is cached.
            return smallIconCache.GetFromCache(path, p => {
                using(var icon = GetIcon(p, NativeMethods.IconSize.Small))
                using(var bitmap = icon.ToBitmap())
                    return bitmap.ToBitmapSource();
            });
        }

        /// <summary>
        /// Gets large file icons.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <returns>The icon object.</returns>
        static BitmapSource GetLargeFileIcon(string path) {
            return largeIconCache.GetFromCache(path, p => {
                using(var icon = GetIcon(p, NativeMethods.IconSize.Large))
                using(var bitmap = icon.ToBitmap())
                    return bitmap.ToBitmapSource();
            });
        }

        /// <summary>
        /// Gets extra-large file icons. These icons have a size of 48x48.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <returns>The icon object.</returns>
        static BitmapSource GetExtraLargeFileIcon(string path) {
            return extraLargeIconCache.GetFromCache(path, p => {
                using(var icon = GetExtraLargeIcon(p))
                using(var bitmap = icon.ToBitmap())
                    return bitmap.ToBitmapSource();
            });
        }

        /// <summary>
        /// Gets jumbo file icons. These icons have a size of 48x48 or 256x256.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <param name="size">The size of the icon.</param>
        /// <returns>The icon object.</returns>
        static BitmapSource GetJumboFileIcon(string path, int size) {
            // A fully transparent centre pixel is taken to mean the jumbo image carries no usable
            // artwork there. The extra-large icon is used instead and is cached under this
            // extension-plus-size key as well.
            return jumboIconCache.GetFromCache(path, size, (p, s) => {
                using(var icon = GetJumboIcon(p))
                using(var bitmap = icon.ToBitmap())
                    if(bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2) == Color.FromArgb(0, 0, 0, 0))
                        return GetExtraLargeFileIcon(p);
                    else
                        return bitmap.ToBitmapSource();
            });
        }

        /// <summary>
        /// Gets an icon from the system.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <param name="size">The size of the icon.</param>
        /// <returns>The icon object.</returns>
        static Icon GetIcon(string path, NativeMethods.IconSize size) {
            // Icon is always requested. SmallIcon is added only for the small size, and Large or
            // any other value gets the shell's default large icon.
            NativeMethods.FileInfoFlags flags = NativeMethods.FileInfoFlags.Icon;

            switch(size) {
                case NativeMethods.IconSize.Small:
                    flags |= NativeMethods.FileInfoFlags.SmallIcon;
                    break;
                case NativeMethods.IconSize.Large:
                default:
                    break;
            }

            // A path without a drive colon is treated as a bare name or extension.
            // UseFileAttributes makes the shell answer from the name alone, without touching the
            // disk.
            if(!path.Contains(":")) flags |= NativeMethods.FileInfoFlags.UseFileAttributes;

            var shellFileInfo = default(NativeMethods.ShellFileInfo);

            // If the shell lookup fails, ExtractAssociatedIcon is tried, which reads the file at
            // the given path.
            return NativeMethods.SHGetFileInfo(
                    path,
                    0,
                    ref shellFileInfo,
                    NativeMethods.ShellFileInfo.Size,
                    flags
                ) != IntPtr.Zero
                    ? OwnIcon(shellFileInfo.IconHandle)
                    : Icon.ExtractAssociatedIcon(path);
        }

        /// <summary>
        /// The caches are shared across all calls, are not synchronized, and never drop entries.
        /// </summary>
        static Dictionary<string, BitmapSource> smallIconCache = new Dictionary<string, BitmapSource>();
        static Dictionary<string, BitmapSource> largeIconCache = new Dictionary<string, BitmapSource>();
        static Dictionary<string, BitmapSource> extraLargeIconCache = new Dictionary<string, BitmapSource>();
        static Dictionary<string, BitmapSource> jumboIconCache = new Dictionary<string, BitmapSource>();

        static BitmapSource GetFromCache(this Dictionary<string, BitmapSource> cache, string path, Func<string, BitmapSource> create) {
            // Executables and icon files carry their own icons, so they are created per path and
            // never cached by extension.
            if(path.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase) || path.EndsWith(".ico", StringComparison.InvariantCultureIgnoreCase))
                return create(path);

            BitmapSource bitmap;
            // Path.GetExtension keeps the leading dot and the original case, so ".TXT" and ".txt"
            // get separate entries.
            string extension = Path.GetExtension(path);

            if(!cache.TryGetValue(extension, out bitmap))
                cache.Add(extension, bitmap = create(path));

            return bitmap;
        }

        static BitmapSource GetFromCache<TSize>(this Dictionary<string, BitmapSource> cache, string path, TSize size, Func<string, TSize, BitmapSource> create) {
            if(path.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase) || path.EndsWith(".ico", StringComparison.InvariantCultureIgnoreCase))
                return create(path, size);

            BitmapSource bitmap;
            // The key joins extension and size, for example ".txt+300", so each requested jumbo
            // size is cached separately.
            string extension = string.Format("{0}+{1}", Path.GetExtension(path), size);

            if(!cache.TryGetValue(extension, out bitmap))
                cache.Add(extension, bitmap = create(path, size));

            return bitmap;
        }

        /// <summary>
        /// Gets the extra-large icon from the system.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <returns>The icon object.</returns>
        static Icon GetExtraLargeIcon(string path) {
            // Version 5.1 and later use the system extra-large image list, fetched once and kept
            // for the process. Older systems fall back to the standard large icon.
            if(Environment.OSVersion.Version >= new Version(5, 1)) {
                if(extraLargeIcons == null)
                    extraLargeIcons = GetImageList(NativeMethods.ImageSize.ExtraLarge);

                return GetIcon(extraLargeIcons, path);
            }

            return GetIcon(path, NativeMethods.IconSize.Large);
        }

        /// <summary>
        /// Gets the jumbo icon from the system.
        /// </summary>
        /// <param name="path">The name of the file on the system.</param>
        /// <returns>The icon object.</returns>
        static Icon GetJumboIcon(string path) {
            // Jumbo icons require major version 6 or later. Earlier systems get the extra-large
            // icon instead.
            if(Environment.OSVersion.Version.Major >= 6) {
                if(jumboIcons == null)
                    jumboIcons = GetImageList(NativeMethods.ImageSize.Jumbo);

                return GetIcon(jumboIcons, path);
            }

            return GetExtraLargeIcon(path);
        }

        static IImageList extraLargeIcons;
        static IImageList jumboIcons;

        static IImageList GetImageList(NativeMethods.ImageSize imageSize) {
            IImageList imageList;
            // The interface IID comes from the Guid attribute on IImageList.
            Guid iidImageList = typeof(IImageList).GUID;

            NativeMethods.SHGetImageList(imageSize, ref iidImageList, out imageList);

            return imageList;
        }

        /// <summary>
        /// The icon index is looked up with UseFileAttributes and normal attributes, so the file
        /// need not exist. A zero HRESULT from GetIcon means success.
        /// </summary>
        static Icon GetIcon(this IImageList imageList, string path) {
            NativeMethods.ShellFileInfo shellFileInfo;
            shellFileInfo = default(NativeMethods.ShellFileInfo);

            IntPtr icon;

            return
                NativeMethods.SHGetFileInfo(
                    path,
                    NativeMethods.FileAttributes.Normal,
                    ref shellFileInfo,
                    NativeMethods.ShellFileInfo.Size,
                    NativeMethods.FileInfoFlags.SysIconIndex | NativeMethods.FileInfoFlags.UseFileAttributes) != IntPtr.Zero &&
                    imageList.GetIcon(shellFileInfo.IconIndex, 1, out icon) == 0
                ? OwnIcon(icon)
                : Icon.ExtractAssociatedIcon(path);
        }

        static Icon OwnIcon(IntPtr handle) {
            try {
                using(var icon = Icon.FromHandle(handle))
                    return (Icon)icon.Clone();
            } finally {
                DestroyIcon(handle);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool DestroyIcon(IntPtr handle);

        public static void SetFocusToPopup(Popup popup) {
            // A popup lives in its own HWND, so focus is given to that window. PresentationSource
            // is null while the popup is not shown, and then nothing happens.
            var window = (HwndSource)PresentationSource.FromVisual(popup.Child);

            if(window != null) {
                var windowHandle = window.Handle;
                NativeMethods.SetForegroundWindow(windowHandle);
            }
        }

        public static bool IsForegroundApplication {
            get {
                // Only the main window is compared, so another window of this application being in
                // front gives false.
                var application = (HwndSource)PresentationSource.FromVisual(Application.Current.MainWindow);
                var foregroundWindowHandle = NativeMethods.GetForegroundWindow();

                return application != null && application.Handle == foregroundWindowHandle;
            }
        }

        public static bool AnyModalWindow() {
            foreach(Window window in Application.Current.Windows)
                if(IsModal(window))
                    return true;

            return false;
        }

        public static bool IsModal(this Window window) {
            // Reads a private Window field by reflection. If the field does not exist, every
            // window counts as non-modal.
            var info = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            if(info == null)
                return false;

            var value = info.GetValue(window) ?? false;
            return (bool)value;
        }
    }
}
