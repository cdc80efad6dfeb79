/*
 * Declares managed views of native shell COM interfaces for item enumeration, image lists,
 * thumbnail extraction and shared bitmaps, used by the thumbnail code in this namespace. Each
 * interface pairs ComImport and an interface Guid with InterfaceIsIUnknown, so the runtime calls
 * methods by their position in the native vtable. The order of members must therefore match the
 * native declaration exactly: reordering, removing or inserting a member shifts every later call
 * onto the wrong slot. Members marked PreserveSig hand back the raw result code, while members
 * without it raise a COMException when the native call fails.
 */
namespace Tekla.WPF.Shell
{
    using System;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    #region interop defines

    /// <summary>
    /// EnumIDList interop
    /// </summary>
#pragma warning disable 108

    [ComImport]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumIDList
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime leaves the body to the runtime, which forwards
        /// the call through COM. PreserveSig means the end of the enumeration arrives as a returned
        /// HResult such as False, not as an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        HResult Next(uint celt, out IntPtr rgelt, out uint pceltFetched);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        HResult Skip([In] uint celt);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        HResult Reset();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig]
        HResult Clone(
            [MarshalAs(UnmanagedType.Interface)] out IEnumIDList ppenum);
    }

    /// <summary>
    /// ImageList interop
    /// </summary>
    [ComImport]
    [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImageList
    {
        /// <summary>
        /// Every member of this interface returns its status as a raw int. Callers must test the
        /// sign themselves, because no failure here is ever thrown.
        /// </summary>
        [PreserveSig]
        int Add(
            IntPtr hbmImage,
            IntPtr hbmMask,
            ref int pi);

        [PreserveSig]
        int ReplaceIcon(
            int i,
            IntPtr hicon,
            ref int pi);

        [PreserveSig]
        int SetOverlayImage(
            int iImage,
            int iOverlay);

        [PreserveSig]
        int Replace(
            int i,
            IntPtr hbmImage,
            IntPtr hbmMask);

        [PreserveSig]
        int AddMasked(
            IntPtr hbmImage,
            int crMask,
            ref int pi);

        [PreserveSig]
        int Draw(
            IntPtr pimldp);

        [PreserveSig]
        int Remove(
            int i);

        [PreserveSig]
        int GetIcon(
            int i,
            int flags,
            out IntPtr picon);

        [PreserveSig]
        int GetImageInfo(
            int i, IntPtr pImageInfo);

        [PreserveSig]
        int Copy(
            int iDst,
            IImageList punkSrc,
            int iSrc,
            int uFlags);

        [PreserveSig]
        int Merge(
            int i1,
            IImageList punk2,
            int i2,
            int dx,
            int dy,
            ref Guid riid,
            ref IntPtr ppv);

        [PreserveSig]
        int Clone(
            ref Guid riid,
            ref IntPtr ppv);

        [PreserveSig]
        int GetImageRect(
            int i,
            IntPtr prc);

        [PreserveSig]
        int GetIconSize(
            ref int cx,
            ref int cy);

        [PreserveSig]
        int SetIconSize(
            int cx,
            int cy);

        [PreserveSig]
        int GetImageCount(
            ref int pi);

        [PreserveSig]
        int SetImageCount(
            int uNewCount);

        [PreserveSig]
        int SetBkColor(
            int clrBk,
            ref int pclr);

        [PreserveSig]
        int GetBkColor(
            ref int pclr);

        [PreserveSig]
        int BeginDrag(
            int iTrack,
            int dxHotspot,
            int dyHotspot);

        [PreserveSig]
        int EndDrag();

        [PreserveSig]
        int DragEnter(
            IntPtr hwndLock,
            int x,
            int y);

        [PreserveSig]
        int DragLeave(
            IntPtr hwndLock);

        [PreserveSig]
        int DragMove(
            int x,
            int y);

        /// <summary>
        /// The interface argument is passed by ref, which marshals a pointer to an interface
        /// pointer rather than the interface pointer itself.
        /// </summary>
        [PreserveSig]
        int SetDragCursorImage(
            ref IImageList punk,
            int iDrag,
            int dxHotspot,
            int dyHotspot);

        [PreserveSig]
        int DragShowNolock(
            int fShow);

        [PreserveSig]
        int GetDragImage(
            IntPtr ppt,
            IntPtr pptHotspot,
            ref Guid riid,
            ref IntPtr ppv);

        [PreserveSig]
        int GetItemFlags(
            int i,
            ref int dwFlags);

        [PreserveSig]
        int GetOverlayImage(
            int iOverlay,
            ref int piIndex);
    }

    /// <summary>
    /// IExtractImage interop
    /// </summary>
    [ComImport]
    [Guid("BB2E617C-0920-11d1-9A0B-00C04FC2D6C1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IExtractImage
    {
        /// <summary>
        /// Without PreserveSig, a failing result from this call throws a COMException. Thumbnail
        /// catches that and accepts one specific pending code. The caller supplies a buffer of cch
        /// characters for the location string. The size and flags go in by reference and can be
        /// changed by the native side.
        /// </summary>
        void GetLocation(
           [Out][MarshalAs(UnmanagedType.LPWStr)]
           StringBuilder pszPathBuffer,
           int cch,
           ref int pdwPriority,
           ref SIZE prgSize,
           int dwRecClrDepth,
           [In, Out] ref int pdwFlags);

        /// <summary>
        /// Returns a native bitmap handle that the caller must release; Thumbnail does this with
        /// DeleteObject once it has converted the handle.
        /// </summary>
        void Extract(
           out IntPtr phBmpThumbnail);
    }

    /// <summary>
    /// This type has no access modifier, so like the other interfaces here it is internal to the
    /// assembly.
    /// </summary>
    [ComImport]
    [Guid("091162a4-bc96-411f-aae8-c5122cd03363")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface ISharedBitmap
    {
        /// <summary>
        /// The handle comes out through an out parameter. Thumbnail copies the image behind it
        /// rather than deleting it.
        /// </summary>
        void GetSharedBitmap(
            out IntPtr phbm);

        void GetSize(
            out SIZE pSize);

        void GetFormat(
            out ThumbnailAlphaType pat);

        void InitializeBitmap(
            [In] IntPtr hbm,
            [In] ThumbnailAlphaType wtsAT);

        /// <summary>
        /// Hands out the bitmap handle through an out parameter, like GetSharedBitmap.
        /// </summary>
        void Detach(
            out IntPtr phbm);
    }

#pragma warning restore 108
    #endregion
}
