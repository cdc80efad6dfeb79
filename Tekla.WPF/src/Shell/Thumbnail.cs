/*
 * Produces a square-bounded thumbnail Bitmap for a file by trying up to five sources in a fixed
 * order and returning the first that succeeds. Image files are loaded directly first. After that
 * come the shell thumbnail cache and the shell item image factory, both only when
 * OSVersion.RunningOnVista is true, then IExtractImage, and finally the embedded thumbnail part of
 * an OpenXML package. Every failure inside a step is logged through DebugOutput and swallowed, so
 * control falls through to the next step, and the method returns null when none produce an image.
 * Native HBITMAPs from the shell helpers are turned into managed Bitmaps and then deleted in
 * finally blocks, so the caller only ever owns managed images.
 */
namespace Tekla.WPF.Shell
{
   using System;
   using System.Drawing;
   using System.Globalization;
   using System.IO;
   using System.IO.Packaging;
   using System.Linq;
   using System.Runtime.InteropServices;
   using System.Text;
   using Tekla.Core;

   /// <summary>
   /// The class holds only static members and read-only extension lists, so there is no per-call or
   /// shared mutable state.
   /// </summary>
   public class Thumbnail
   {
      /// <summary>
      /// Matching uses LINQ Contains with ordinal string equality, so the check is case-sensitive:
      /// a file ending in ".PNG" skips the direct load and goes on to the shell-based steps.
      /// </summary>
      private static readonly string[] ImageExtensions =
         {
            ".png",
            ".gif",
            ".jpg",
            ".jpeg",
            ".bmp",
            ".exif",
            ".tiff",
            ".tif"
         };

      /// <summary>
      /// Consulted only in step 5, with the same case-sensitive match as the image list.
      /// </summary>
      private static readonly string[] OpenXMLExtensions = { ".pptx", ".docx", ".xlsx", ".xlsm" };

      /// <summary>
      /// Extracts a thumbnail for a given document (file).
      /// It supports the following extensions: JPG, BMP, GIF,PNG, TIFF and all other formats supported by current installed IShellBitmaps
      /// </summary>
      /// <param name="path">The full path to the file.</param>
      /// <param name="size">Width and height.</param>
      /// <returns>Bitmap Object</returns>
      public static Bitmap GetFileThumbnail(string path, int size)
      {
         // An empty string is rejected with the same ArgumentNullException as null.
         if (string.IsNullOrEmpty(path))
         {
            throw new ArgumentNullException("path");
         }

         // Zero is rejected as well as negative values, which also makes the later casts to uint
         // safe.
         if (size <= 0)
         {
            throw new ArgumentOutOfRangeException("size", "Size (width or height) cannot less then 0.");
         }

         // Only the Width of the maximum is checked, because size is used for both edges of the
         // square.
         if (size > DefaultThumbnailSize.Maximum.Width)
         {
            throw new ArgumentOutOfRangeException(
               "size",
               string.Format(
                  CultureInfo.InvariantCulture,
                  "Size (width or height) cannot be greater than the maximum size: {0}.",
                  DefaultThumbnailSize.Maximum.Width));
         }

         // step 1, direct load image
         if (ImageExtensions.Contains(Path.GetExtension(path)))
         {
            // Any failure while loading or resizing, such as a corrupt or unsupported image, is
            // caught below, and the method moves on to the shell steps.
            try
            {
               Bitmap bitmap = new Bitmap(path);

               // For example, an 800x600 image with size 256 is resized, while a 200x100 image is
               // returned as loaded, without being enlarged.
               if (bitmap.Width > size || bitmap.Height > size)
               {
                  // The loaded bitmap is disposed when this block exits, so only the result of
                  // Resize reaches the caller.
                  using (bitmap)
                  {
                     return bitmap.Resize(new Size(size, size), getBiggestOrReturnEmptyRect: false);
                  }
               }

               return bitmap;
            }
            catch (Exception e)
            {
               // Logging replaces rethrowing, so the next step still runs.
               DebugOutput.WriteLine(
                  "Thumbnail", "Failed to extract thumbnail by loading a bitmap: {0}", e.Message);
            }
         }

         // step 2, IThumbnailCache
         if (OSVersion.RunningOnVista)
         {
            try
            {
               // The size has already been validated as positive, so the uint cast cannot wrap.
               IntPtr thumbnailCacheIntPtr = GetHBitmapWithThumbnailCache(path, (uint)size);
               // A zero handle is treated as "no image" and falls through to step 3 without
               // logging.
               if (thumbnailCacheIntPtr != IntPtr.Zero)
               {
                  try
                  {
                     // FromHbitmap builds a managed Bitmap from the handle, so the native handle
                     // can be deleted in the finally block whether or not the conversion succeeds.
                     return Image.FromHbitmap(thumbnailCacheIntPtr);
                  }
                  finally
                  {
                     // Deleting here releases the GDI object on both the success path and the
                     // exception path.
                     NativeMethods.DeleteObject(thumbnailCacheIntPtr);
                  }
               }
            }
            catch (Exception e)
            {
               DebugOutput.WriteLine(
                  "Thumbnail", "Failed to extract thumbnail by ThumbnailCache: {0}", e.Message);
            }
         }

         // step 3, ShellItemImageFactory
         if (OSVersion.RunningOnVista)
         {
            try
            {
               // Unlike step 2, the size is passed as an int because the helper fills a signed
               // SIZE structure.
               IntPtr bitmapIntPtr = GetHBitmapWithShellItemImageFactory(path, size);

               if (bitmapIntPtr != IntPtr.Zero)
               {
                  try
                  {
                     // As in step 2, the managed copy is returned and the native handle is deleted
                     // in the finally block.
                     return Image.FromHbitmap(bitmapIntPtr);
                  }
                  finally
                  {
                     NativeMethods.DeleteObject(bitmapIntPtr);
                  }
               }
            }
            catch (Exception e)
            {
               DebugOutput.WriteLine(
                  "Thumbnail", "Failed to extract thumbnail by ShellItemImageFactory: {0}", e.Message);
            }
         }

         // step 4, IExtractImage
         try
         {
            // The 24 is passed as the requested colour depth. This step runs on every OS version,
            // unlike steps 2 and 3.
            IntPtr imageExtractorintPtr = GetHBitmapWithExtractImage(path, (uint)size, 24);
            if (imageExtractorintPtr != IntPtr.Zero)
            {
               try
               {
                  // As in the earlier steps, the managed copy is returned and the native handle is
                  // deleted in the finally block.
                  return Image.FromHbitmap(imageExtractorintPtr);
               }
               finally
               {
                  NativeMethods.DeleteObject(imageExtractorintPtr);
               }
            }
         }
         catch (Exception e)
         {
            // A NotSupportedException or InvalidCastException from the helper also lands here, and
            // the OpenXML step is tried next.
            DebugOutput.WriteLine("Thumbnail", "Failed to extract thumbnail by ExtractImage: {0}", e.Message);
         }

         // step 5, PowerPoint thumbnails (also works with Excel and Word 2007)
         if (OpenXMLExtensions.Contains(Path.GetExtension(path)))
         {
            // Read access with FileShare.Read allows the package to be opened while another
            // process holds the file for reading.
            try
            {
               // open the document manually, because we need to use this while it's open in the native app
               using (Package officeDocument = Package.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
               {
                  // find the relationship from the document to its thumbnail
                  PackageRelationship thumbnailRelation =
                     officeDocument
                        .GetRelationshipsByType(
                           "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail")
                        .FirstOrDefault();

                  // if there is one, load the metadata image and resize it
                  if (thumbnailRelation != null)
                  {
                     // The relationship target is relative to its source, so it is resolved into
                     // an absolute part URI before the lookup.
                     Uri documentUri = PackUriHelper.ResolvePartUri(thumbnailRelation.SourceUri, thumbnailRelation.TargetUri);
                     // GetPart throws if the target part does not exist; the catch below logs that
                     // and the method returns null.
                     PackagePart documentPart = officeDocument.GetPart(documentUri);
                     using (Stream thumbnailStream = documentPart.GetStream(FileMode.Open, FileAccess.Read))
                     using (Image thumbnailImage = Image.FromStream(thumbnailStream))
                     {
                        // Unlike step 1, the embedded image is always passed through Resize, and
                        // the stream and source image are disposed afterwards.
                        return thumbnailImage.Resize(new Size(size, size), getBiggestOrReturnEmptyRect: false);
                     }
                  }
               }
            }
            catch (Exception e)
            {
               // This is the last step, so after logging the method ends with null.
               DebugOutput.WriteLine(
                  "Thumbnail", "Failed to extract thumbnail from OpenXML file: {0}", e.Message);
            }
         }

         // the end
         return null;
      }

      /// <summary>
      /// Extract image using IThumbnailCache interface
      /// </summary>
      /// <param name="parsingName">Path/file name</param>
      /// <param name="size">Maximum length of edge</param>
      /// <returns>HBITMAP IntPtr value</returns>
      private static IntPtr GetHBitmapWithThumbnailCache(string parsingName, uint size)
      {
         // The shell item for the path is needed as the input to the thumbnail cache lookup.
         IShellItem item;
         // A negative hr is a failure under the HRESULT convention. It is wrapped, with the
         // HR-derived exception as the inner exception, and the caller's step 2 catch logs it.
         int hr = NativeMethods.SHCreateItemFromParsingName(parsingName, IntPtr.Zero, typeof (IShellItem).GUID, out item);
         if (hr < 0)
         {
            throw new ExternalException(
               "Unable to Create Shell Item.",
               Marshal.GetExceptionForHR(hr));
         }

         // The cache object is created from its CLSID through COM activation, and the cast
         // performs the interface query.
         Type typeCache = Type.GetTypeFromCLSID(Guids.LocalThumbnailCache);
         IThumbnailCache thumbnailCache = (IThumbnailCache)Activator.CreateInstance(typeCache);

         ISharedBitmap sharedBitmap;
         NativeMethods.ThumbnailCacheOptions cacheOptions;
         NativeMethods.ThumbnailId cacheToken;
         // GetThumbnail has no PreserveSig-style status here, so native failures surface as
         // exceptions to the caller's catch.
         thumbnailCache.GetThumbnail(item, size, NativeMethods.ThumbnailOptions.Extract, out sharedBitmap, out cacheOptions, out cacheToken);

         // The method proceeds only if at least one of the sixteen key bytes is non-zero;
         // otherwise it throws below.
         if (cacheToken.rgbKey[0] != 0 || cacheToken.rgbKey[1] != 0 || cacheToken.rgbKey[2] != 0 ||
             cacheToken.rgbKey[3] != 0 || cacheToken.rgbKey[4] != 0 || cacheToken.rgbKey[5] != 0 ||
             cacheToken.rgbKey[6] != 0 || cacheToken.rgbKey[7] != 0 || cacheToken.rgbKey[8] != 0 ||
             cacheToken.rgbKey[9] != 0 || cacheToken.rgbKey[10] != 0 || cacheToken.rgbKey[11] != 0 ||
             cacheToken.rgbKey[12] != 0 || cacheToken.rgbKey[13] != 0 || cacheToken.rgbKey[14] != 0 ||
             cacheToken.rgbKey[15] != 0)
         {
            IntPtr bitmapIntPtr;
            // The handle returned here belongs to the shared bitmap, so a separate copy is handed
            // to the caller, which deletes it after copying.
            sharedBitmap.GetSharedBitmap(out bitmapIntPtr);
            // The managed Bitmap is disposed on return, so the only thing that leaves the method
            // is the fresh handle from GetHbitmap.
            using (Bitmap ownedCopy = Image.FromHbitmap(bitmapIntPtr))
            {
               return ownedCopy.GetHbitmap();
            }
         }

         // This exception is caught in step 2 of GetFileThumbnail, which then moves on to step 3.
         throw new ExternalException("Failed to extract thumbnail, returned thumbnailId is 0");
      }

      /// <summary>
      /// Extract image using IExtractImage interface (IShellFolder::GetUIObjectOf())       
      /// </summary>
      /// <param name="fileName">Path/file name</param>
      /// <param name="longestEdge">Maximum length of edge</param>
      /// <param name="colorDepth">Color depth</param>
      /// <returns>HBITMAP IntPtr value</returns>
      private static IntPtr GetHBitmapWithExtractImage(string fileName, uint longestEdge, int colorDepth)
      {
         // The method splits the path into folder and file name. It binds from the desktop folder
         // to the folder, parses the file into an item ID list relative to that folder, and asks
         // the folder for an IExtractImage on that single item.
         IShellFolder pFolder = null;
         string path;
         string file;
         // Both ID-list pointers start at zero so the finally block can free them even if parsing
         // fails early.
         IntPtr ptrPath = IntPtr.Zero;
         IntPtr ptrFile = IntPtr.Zero;
         IntPtr hbmp = IntPtr.Zero;

         try
         {
            path = Path.GetDirectoryName(fileName);
            file = Path.GetFileName(fileName);
            NativeMethods.SHGetDesktopFolder(out pFolder);

            // This IBindCtx is here for future use...
            System.Runtime.InteropServices.ComTypes.IBindCtx bindCtx = null;
            uint pathEaten = 0;
            uint pathAttributes = 0;
            // ptrPath receives an ID list for the folder, relative to the desktop, allocated
            // natively and freed in the finally block.
            pFolder.ParseDisplayName(IntPtr.Zero, bindCtx, path, ref pathEaten, out ptrPath, ref pathAttributes);

            Guid iidShellFolder = typeof(IShellFolder).GUID;
            // pFolder is reused: after this call it refers to the file's folder rather than the
            // desktop.
            pFolder.BindToObject(ptrPath, IntPtr.Zero, ref iidShellFolder, out pFolder);

            uint fileEaten = 0;
            uint fileAttributes = 0;
            // ptrFile is relative to the folder bound above, which is the form GetUIObjectOf
            // expects.
            pFolder.ParseDisplayName(IntPtr.Zero, bindCtx, file, ref fileEaten, out ptrFile, ref fileAttributes);

            Guid iidArg = typeof(IExtractImage).GUID;
            IUnknown iEI;
            // The count of 1 matches the single-element array of item IDs.
            pFolder.GetUIObjectOf(IntPtr.Zero, 1, new IntPtr[] { ptrFile }, ref iidArg, IntPtr.Zero, out iEI);

            IExtractImage extractImage = (IExtractImage)iEI;
            // A null result is turned into NotSupportedException, which the step 4 catch logs.
            if (extractImage == null)
            {
               throw new NotSupportedException("The current ShellObject does not support IExtractImage interface.");
            }

            try
            {
               // The requested size is square, with both edges set to longestEdge.
               SIZE size = new SIZE();
               size.Height = (int)longestEdge;
               size.Width = (int)longestEdge;
               int flags = 0x0200 | // IEIFLAG_QUALITY
                           0x0040 | // IEIFLAG_ORIGSIZE
                           0x0020; // IEIFLAG_SCREEN
               // The buffer has a capacity and maximum of 260 characters, and that same capacity
               // is passed as cch.
               StringBuilder location = new StringBuilder(260 /* MAX_PATH */, 260);
               int lengthofString = location.Capacity;
               int priority = 0;
               extractImage.GetLocation(location, lengthofString, ref priority, ref size, colorDepth, ref flags);
            }
            catch (COMException ex)
            {
               // Only this pending result is tolerated, and extraction still goes ahead. Any other
               // COM failure is rethrown to GetFileThumbnail's step 4 catch.
               if (ex.ErrorCode != -2147483638) // E_PENDING
               {
                  throw;
               }
            }

            IntPtr bitmapIntPtr;
            // The handle returned here becomes the caller's, which deletes it after converting it.
            extractImage.Extract(out bitmapIntPtr);
            hbmp = bitmapIntPtr;
         }
         finally
         {
            // FreeCoTaskMem does nothing for a zero pointer, so both calls are harmless when
            // parsing never happened.
            Marshal.FreeCoTaskMem(ptrPath);
            Marshal.FreeCoTaskMem(ptrFile);
         }

         // The handle may be zero if Extract gave nothing, which the caller treats as "no image".
         return hbmp;
      }

      /// <summary>
      /// Extract image using IShellItemImageFactory interface (located in ShObjIdl.h)
      /// </summary>
      /// <param name="parsingName">Path/file name</param>
      /// <param name="size">Maximum length of edge</param>
      /// <returns>HBITMAP IntPtr value</returns>
      /// <remarks>Since the underlying call is a native one, we might run into problems, but time will tell</remarks>
      private static IntPtr GetHBitmapWithShellItemImageFactory(string parsingName, int size)
      {
         // The hex value is labelled as WTS_E_FAILEDEXTRACTION, and unchecked allows it to be
         // stored in a signed int.
         const int ExtractionFailed = unchecked((int)0x8004B200); // WTS_E_FAILEDEXTRACTION
         // Labelled as REGDB_E_CLASSNOTREG, compared against the returned status below.
         const int ClassNotRegistered = unchecked((int)0x80040154); // REGDB_E_CLASSNOTREG

         IShellItem item;
         int hr = NativeMethods.SHCreateItemFromParsingName(parsingName, IntPtr.Zero, typeof (IShellItem).GUID, out item);
         if (hr < 0)
         {
            throw new ExternalException(
               "Unable to Create Shell Item.",
               Marshal.GetExceptionForHR(hr));
         }

         // A square request; with BiggerSizeOk the returned bitmap may be larger than this.
         SIZE nativeSize = new SIZE() { Width = size, Height = size };
         IntPtr hbitmap;
         // Casting the shell item queries it for the image factory interface. ThumbnailOnly asks
         // for a real thumbnail rather than an icon.
         HResult result = ((IShellItemImageFactory)item).GetImage(
            nativeSize, NativeMethods.SIIGBF.BiggerSizeOk | NativeMethods.SIIGBF.ThumbnailOnly, out hbitmap);

         // Only Ok counts as success, and the handle is then owned by the caller, which deletes
         // it.
         if (result == HResult.Ok)
         {
            return hbitmap;
         }

         // The flag test runs on the same constant combination requested above, so it always
         // holds, and any ExtractionFailed result takes this branch.
         if ((int)result == ExtractionFailed && (NativeMethods.SIIGBF.BiggerSizeOk | NativeMethods.SIIGBF.ThumbnailOnly).HasFlag(NativeMethods.SIIGBF.ThumbnailOnly))
         {
            throw new InvalidOperationException(
               "The current ShellObject does not have a thumbnail. Try using ShellThumbnailFormatOption.Default to get the icon for this item.",
               Marshal.GetExceptionForHR((int)result));
         }

         // An unregistered class is reported as NotSupportedException; step 3 logs it and step 4
         // runs next.
         if ((int)result == ClassNotRegistered)
         {
            throw new NotSupportedException(
               "The current ShellObject does not have a valid thumbnail handler or there was a problem in extracting the thumbnail for this specific shell object.",
               Marshal.GetExceptionForHR((int)result));
         }

         // Every other failing status becomes an ExternalException with an empty message, carrying
         // the HR-derived exception as the inner exception.
         throw new ExternalException(string.Empty, Marshal.GetExceptionForHR((int)result));
      }
   }
}
