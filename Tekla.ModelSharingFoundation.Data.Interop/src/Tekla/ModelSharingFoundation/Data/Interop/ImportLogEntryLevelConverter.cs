/*
 * Maps a native log level to ImportLogEntryLevel for each entry that ImportLogEnumerator builds.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal struct ImportLogEntryLevelConverter
    {
        public static ImportLogEntryLevel FromNative(ImportSDK.LogCursor2.Level_t level)
        {
            switch (level)
            {
                case ImportSDK.LogCursor2.Level_t.eLL_INFO:
                    return ImportLogEntryLevel.Info;
                case ImportSDK.LogCursor2.Level_t.eLL_WARNING:
                    return ImportLogEntryLevel.Warning;
                case ImportSDK.LogCursor2.Level_t.eLL_ERROR:
                    return ImportLogEntryLevel.Error;
                case ImportSDK.LogCursor2.Level_t.eLL_UNDEFINED:
                    return ImportLogEntryLevel.Undefined;
                case ImportSDK.LogCursor2.Level_t.eLL_UNSUPPORTED:
                    return ImportLogEntryLevel.Unsupported;
            }
            // An unmatched level becomes Error, not Undefined. Only the native eLL_UNDEFINED maps
            // to Undefined.
            return ImportLogEntryLevel.Error;
        }
    }
}
