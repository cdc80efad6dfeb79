/*
 * Maps the native log entry type to ImportLogEntryType for each log entry that ImportLogEnumerator
 * builds. The nineteen named native types map one to one by name. The one exception in naming is
 * eLT_FACET_CACHE_ABUSE, which becomes FacetCacheAbused.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal struct ImportLogEntryTypeConverter
    {
        /// <summary>
        /// A switch with no state. Each case returns directly, so the order of the cases does not
        /// affect the result.
        /// </summary>
        public static ImportLogEntryType FromNative(ImportSDK.LogCursor2.Type_t type)
        {
            switch (type)
            {
                case ImportSDK.LogCursor2.Type_t.eLT_BAD_STREAM_CLASS:
                    return ImportLogEntryType.BadStreamClass;
                case ImportSDK.LogCursor2.Type_t.eLT_BAD_STREAM_VERSION:
                    return ImportLogEntryType.BadStreamVersion;
                case ImportSDK.LogCursor2.Type_t.eLT_STREAM_TOO_OLD:
                    return ImportLogEntryType.StreamTooOld;
                case ImportSDK.LogCursor2.Type_t.eLT_STREAM_TOO_NEW:
                    return ImportLogEntryType.StreamTooNew;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_POINTER:
                    return ImportLogEntryType.InvalidPointer;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_COLOR:
                    return ImportLogEntryType.InvalidColor;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_TRANSPARENCY:
                    return ImportLogEntryType.InvalidTransparency;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_NORMAL:
                    return ImportLogEntryType.InvalidNormal;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_LOCATION:
                    return ImportLogEntryType.InvalidLocation;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_ORIENTATION:
                    return ImportLogEntryType.InvalidOrientation;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_MATERIAL:
                    return ImportLogEntryType.InvalidMaterial;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_TEXTURE:
                    return ImportLogEntryType.InvalidTexture;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_WIRE_NODE:
                    return ImportLogEntryType.InvalidWireNode;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_NUMBER:
                    return ImportLogEntryType.InvalidNumber;
                case ImportSDK.LogCursor2.Type_t.eLT_TRIMMED_STRING:
                    return ImportLogEntryType.TrimmedString;
                case ImportSDK.LogCursor2.Type_t.eLT_INCOMPLETE_CACHE:
                    return ImportLogEntryType.IncompleteCache;
                case ImportSDK.LogCursor2.Type_t.eLT_FACET_CACHE_ABUSE:
                    return ImportLogEntryType.FacetCacheAbused;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_SESSION_ID:
                    return ImportLogEntryType.InvalidSessionId;
                case ImportSDK.LogCursor2.Type_t.eLT_INVALID_DATA:
                    return ImportLogEntryType.InvalidData;
            }
            // Any value outside the nineteen cases yields Undefined. ImportLogEntryLevelConverter
            // falls back to Error instead, so the two converters treat unknown input differently.
            // A native type without a case here is reported as Undefined.
            return ImportLogEntryType.Undefined;
        }
    }
}
