// Stands in for the import plug-ins of the native engine: the one place where a file's contents are read
// into its ImportDatabase. No format is read yet: an IFC file loads with no objects, and any other file,
// or one that is not there, fails with an entry in the import log.
using System;
using System.IO;
using System.Linq;

namespace ImportSDK
{
    public static class Readers
    {
        /// <summary>
        /// The file extensions the engine's reader takes.
        /// </summary>
        public static readonly string[] Extensions = { ".ifc", ".ifczip" };

        /// <summary>
        /// Reads the file and sets its status to loaded, or fails it with the reason in the import log.
        /// </summary>
        public static void Read(ImportFile file)
        {
            string extension = (Path.GetExtension(file.Path) ?? string.Empty).ToLowerInvariant();
            if (!Extensions.Contains(extension))
            {
                file.Fail(LogCursor2.Level_t.eLL_UNSUPPORTED, LogCursor2.Type_t.eLT_BAD_STREAM_CLASS, "Format not supported: " + extension);
                return;
            }
            if (!File.Exists(file.Path))
            {
                file.Fail(LogCursor2.Level_t.eLL_ERROR, LogCursor2.Type_t.eLT_INVALID_DATA, "File not found");
                return;
            }
            file.Percentage = 100;
            file.Status = ImportCommon.ProgressStatus_e.ePS_LOADED;
        }
    }
}
