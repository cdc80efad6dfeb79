/*
 * Declares the Win32 entry points, flag values, marshalled layouts and COM interfaces through
 * which managed code asks the Windows shell for file icons, type names, image lists and
 * thumbnails, launches items, and handles GDI objects, window focus and storage media. The flag
 * enumerations carry the native bit values, so members are combined with bitwise OR and passed
 * straight to the calls declared beside them. SHCreateItemFromParsingName yields an IShellItem
 * that is only handed on, for example to IThumbnailCache, or queried for another interface such as
 * IShellItemImageFactory. A bitmap handle from GetImage is a GDI object that the caller owns and
 * releases with DeleteObject.
 */
namespace Tekla.WPF.Shell
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// Windows shell, GDI and window functions used by <see cref="Shell"/>, <see cref="Thumbnail"/>
    /// and the drop helpers.
    /// </summary>
    internal static class NativeMethods
    {
        [Flags]
        public enum ExecuteFlags : uint
        {
            /// <summary>
            /// With this bit ShellExecuteEx reads the item from IdList, not only from File.
            /// </summary>
            InvokeIDList = 0x0000000C,
            /// <summary>
            /// No error dialog appears; a failure shows only as a false return and the last Win32
            /// error.
            /// </summary>
            NoErrorUI = 0x00000400,
        }

        public enum ShowCommand
        {
            Hide = 0,
            Show = 5,
        }

        [Flags]
        public enum FileInfoFlags : uint
        {
            /// <summary>
            /// LargeIcon is zero, so it is what the call gets whenever SmallIcon is not set, and
            /// HasFlag(LargeIcon) is true for any value.
            /// </summary>
            LargeIcon = 0x0,
            SmallIcon = 0x1,
            /// <summary>
            /// With this bit SHGetFileInfo goes by the path's extension and the given attributes,
            /// such as Normal, without opening the file, so the path need not exist.
            /// </summary>
            UseFileAttributes = 0x10,
            Icon = 0x100,
            TypeName = 0x400,
            /// <summary>
            /// Fills IconIndex with the item's index in the system image list, which SHGetImageList
            /// returns, instead of creating an icon handle.
            /// </summary>
            SysIconIndex = 0x4000,
        }

        [Flags]
        public enum FileAttributes : uint
        {
            Normal = 0x80,
        }

        public enum IconSize
        {
            Large,
            Small,
        }

        public enum ImageSize
        {
            /// <summary>
            /// These are list selectors passed to SHGetImageList, not flags; values are not
            /// combined.
            /// </summary>
            Large = 0x0,
            Small = 0x1,
            ExtraLarge = 0x2,
            Jumbo = 0x4,
        }

        [Flags]
        public enum SIIGBF
        {
            /// <summary>
            /// ResizeToFit is zero and so the default; the other bits are ORed onto it.
            /// </summary>
            ResizeToFit = 0x0,
            BiggerSizeOk = 0x1,
            MemoryOnly = 0x2,
            IconOnly = 0x4,
            ThumbnailOnly = 0x8,
        }

        [Flags]
        public enum ThumbnailOptions
        {
            Extract = 0x0,
            /// <summary>
            /// The cache then only looks up a stored thumbnail and does not extract one; Extract,
            /// being zero, lets it extract.
            /// </summary>
            InCacheOnly = 0x1,
        }

        [Flags]
        public enum ThumbnailCacheOptions
        {
            Default = 0x0,
            LowQuality = 0x1,
            Cached = 0x2,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ThumbnailId
        {
            /// <summary>
            /// The native field is a fixed 16-byte inline array, so the managed array is to hold 16
            /// bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] rgbKey;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ShellFileInfo
        {
            /// <summary>
            /// Computed once from the marshalled layout, where the Unicode fixed strings take 260 ×
            /// 2 = 520 and 80 × 2 = 160 bytes, and passed as the fileInfoSize argument.
            /// </summary>
            public static readonly uint Size = (uint)Marshal.SizeOf(typeof(ShellFileInfo));

            public IntPtr IconHandle;
            public int IconIndex;
            public uint Attributes;
            /// <summary>
            /// Fixed-size buffers: on return the text is read up to the first null character.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string DisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string TypeName;
        }

        /// <summary>
        /// SHELLEXECUTEINFO; a class so that it is passed by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class ShellExecuteInfo
        {
            /// <summary>
            /// The native call checks this size field, so each new instance carries the correct
            /// value from construction.
            /// </summary>
            public int StructureSize = Marshal.SizeOf(typeof(ShellExecuteInfo));
            public ExecuteFlags Flags;
            public IntPtr Window;
            public string Verb;
            public string File;
            public string Parameters;
            public string Directory;
            public ShowCommand Show;
            public IntPtr InstanceApplication;
            /// <summary>
            /// Read by the shell only when Flags includes InvokeIDList.
            /// </summary>
            public IntPtr IdList;
            public string Class;
            public IntPtr ClassKey;
            public uint HotKey;
            public IntPtr Icon;
            public IntPtr Process;
        }

        /// <summary>
        /// SetLastError lets the caller read Marshal.GetLastWin32Error after a false return.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ShellExecuteEx([In, Out] ShellExecuteInfo executeInfo);

        /// <summary>
        /// With Icon set, IconHandle receives an icon handle that the caller owns.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string path, FileAttributes fileAttributes, ref ShellFileInfo fileInfo, uint fileInfoSize, FileInfoFlags flags);

        [DllImport("shell32.dll")]
        public static extern int SHGetImageList(ImageSize imageList, ref Guid riid, out IImageList imageListInterface);

        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing; LPStruct passes the Guid
        /// by pointer, as the native riid expects.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        public static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IShellItem shellItem);

        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IShellFolder folder);

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr objectHandle);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr window);

        [DllImport("ole32.dll")]
        public static extern void ReleaseStgMedium(ref STGMEDIUM medium);
    }

    /// <summary>
    /// Matches the native SIZE layout, two 32-bit integers passed by value to GetImage.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SIZE
    {
        public int Width;
        public int Height;
    }

    internal enum ThumbnailAlphaType
    {
        Unknown = 0,
        RGB = 1,
        ARGB = 2,
    }

    internal static class Guids
    {
        /// <summary>
        /// The class id from which an IThumbnailCache object is created through COM.
        /// </summary>
        public static readonly Guid LocalThumbnailCache = new Guid("50EF4544-AC9F-4A8E-B21B-8A26180DB13F");
    }

    /// <summary>
    /// Serves as the result type of GetUIObjectOf, so the caller queries the returned object for
    /// the interface it needs.
    /// </summary>
    [ComImport]
    [Guid("00000000-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IUnknown
    {
    }

    /// <summary>
    /// Only passed on and queried for other interfaces, so no method is declared.
    /// </summary>
    [ComImport]
    [Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellItem
    {
    }

    [ComImport]
    [Guid("BCC18B79-BA16-442F-80C4-8A59C30C463B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellItemImageFactory
    {
        /// <summary>
        /// PreserveSig makes a failed request come back as an HResult value, not an exception.
        /// </summary>
        [PreserveSig]
        HResult GetImage([In, MarshalAs(UnmanagedType.Struct)] SIZE size, [In] NativeMethods.SIIGBF flags, out IntPtr bitmapHandle);
    }

    [ComImport]
    [Guid("F676C15D-596A-4CE2-8234-33996F445DB1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IThumbnailCache
    {
        /// <summary>
        /// Without PreserveSig a failing HRESULT surfaces as a COMException.
        /// </summary>
        void GetThumbnail(
            [In] IShellItem shellItem,
            [In] uint requestedSize,
            [In] NativeMethods.ThumbnailOptions flags,
            [Out, MarshalAs(UnmanagedType.Interface)] out ISharedBitmap thumbnail,
            [Out] out NativeMethods.ThumbnailCacheOptions outFlags,
            [Out] out NativeMethods.ThumbnailId thumbnailId);

        void GetThumbnailByID(
            [In] NativeMethods.ThumbnailId thumbnailId,
            [In] uint requestedSize,
            [Out, MarshalAs(UnmanagedType.Interface)] out ISharedBitmap thumbnail,
            [Out] out NativeMethods.ThumbnailCacheOptions outFlags);
    }

    /// <summary>
    /// COM calls go by slot in the vtable, so these methods have to stay in the native order even
    /// when unused; removing or reordering one shifts every later call.
    /// </summary>
    [ComImport]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IShellFolder
    {
        void ParseDisplayName(IntPtr window, IBindCtx bindContext, [MarshalAs(UnmanagedType.LPWStr)] string displayName, ref uint eaten, out IntPtr idList, ref uint attributes);

        void EnumObjects(IntPtr window, int flags, [MarshalAs(UnmanagedType.Interface)] out IEnumIDList enumIdList);

        void BindToObject(IntPtr idList, IntPtr bindContext, [In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IShellFolder folder);

        void BindToStorage(IntPtr idList, IntPtr bindContext, [In] ref Guid riid, out IntPtr storage);

        /// <summary>
        /// Returns the raw HRESULT, whose code part carries the comparison result; the other
        /// methods throw on failure.
        /// </summary>
        [PreserveSig]
        int CompareIDs(IntPtr parameter, IntPtr idList1, IntPtr idList2);

        void CreateViewObject(IntPtr owner, [In] ref Guid riid, out IntPtr view);

        void GetAttributesOf(uint count, [In, MarshalAs(UnmanagedType.LPArray)] IntPtr[] idLists, ref uint attributes);

        void GetUIObjectOf(IntPtr owner, uint count, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] idLists, [In] ref Guid riid, IntPtr reserved, [MarshalAs(UnmanagedType.Interface)] out IUnknown result);

        /// <summary>
        /// name points to a caller-supplied STRRET buffer that receives the display name.
        /// </summary>
        void GetDisplayNameOf(IntPtr idList, uint flags, IntPtr name);

        void SetNameOf(IntPtr owner, IntPtr idList, [MarshalAs(UnmanagedType.LPWStr)] string name, uint flags, out IntPtr newIdList);
    }
}
