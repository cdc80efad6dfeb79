using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using Tekla.WPF.Shell;
using IDataObject = System.Windows.IDataObject;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Reads files dropped from Explorer (file paths) or from mail and similar programs (files
    /// that exist only in the dragged data, described by a file group descriptor).
    /// </summary>
    public static class DataObjectHelper
    {
        private const string FileGroupDescriptor = "FileGroupDescriptorW";
        private const string FileContents = "FileContents";

        public static bool IsDroppedDataSupported(this IDataObject data)
        {
            return data != null && (data.GetDataPresent(DataFormats.FileDrop) || data.GetDataPresent(FileGroupDescriptor));
        }

        /// <summary>
        /// Gives each dropped file as a stream from its start (Item1) with its path, or its bare
        /// name for a file that exists only in the data (Item2). Every enumeration opens the
        /// streams anew, so a stream read by one pass is not seen at its end by the next; dropped
        /// paths are opened only when enumerated and are shared for reading and writing.
        /// </summary>
        public static IEnumerable<Tuple<Stream, string>> GetMemoryStreams(this IDataObject data)
        {
            var paths = data.GetData(DataFormats.FileDrop) as string[];
            if (paths != null)
            {
                foreach (var path in paths.Where(File.Exists))
                {
                    yield return Tuple.Create((Stream)new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete), path);
                }

                yield break;
            }

            var descriptor = data.GetData(FileGroupDescriptor) as MemoryStream;
            var comData = data as System.Runtime.InteropServices.ComTypes.IDataObject;
            if (descriptor == null || comData == null)
                yield break;

            // FILEGROUPDESCRIPTORW: a count, then 592-byte FILEDESCRIPTORW entries whose file
            // name (260 wide characters) starts at byte 72.
            var bytes = descriptor.ToArray();
            var count = BitConverter.ToInt32(bytes, 0);
            for (var index = 0; index < count; index++)
            {
                var name = Encoding.Unicode.GetString(bytes, 4 + index * 592 + 72, 520);
                name = name.Substring(0, Math.Max(0, name.IndexOf('\0')));
                var contents = GetFileContents(comData, index);
                if (contents != null)
                    yield return Tuple.Create((Stream)contents, name);
            }
        }

        private static MemoryStream GetFileContents(System.Runtime.InteropServices.ComTypes.IDataObject data, int index)
        {
            var format = new FORMATETC
            {
                cfFormat = (short)DataFormats.GetDataFormat(FileContents).Id,
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                // A mail message dragged from Outlook comes only as a storage; asking for a
                // stream alone would make GetData throw.
                tymed = TYMED.TYMED_ISTREAM | TYMED.TYMED_ISTORAGE
            };

            STGMEDIUM medium;
            data.GetData(ref format, out medium);
            try
            {
                if (medium.tymed != TYMED.TYMED_ISTREAM)
                    return null;

                var stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                var result = new MemoryStream();
                var buffer = new byte[81920];
                var read = Marshal.AllocCoTaskMem(sizeof(int));
                try
                {
                    while (true)
                    {
                        stream.Read(buffer, buffer.Length, read);
                        var length = Marshal.ReadInt32(read);
                        if (length <= 0)
                            break;
                        result.Write(buffer, 0, length);
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(read);
                    Marshal.ReleaseComObject(stream);
                }

                result.Position = 0;
                return result;
            }
            finally
            {
                NativeMethods.ReleaseStgMedium(ref medium);
            }
        }
    }
}
