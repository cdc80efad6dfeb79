/*
 * Translates the native progress status into the managed ProgressStatus one case at a time, with
 * Failed as the fallback.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Maps the native loading status to the managed one.
    /// </summary>
    internal struct ProgressStatusConverter
    {
        public static ProgressStatus FromNative(ImportCommon.ProgressStatus_e status)
        {
            switch (status)
            {
                case ImportCommon.ProgressStatus_e.ePS_WAIT:
                    return ProgressStatus.Wait;
                case ImportCommon.ProgressStatus_e.ePS_LOADING:
                    return ProgressStatus.Loading;
                case ImportCommon.ProgressStatus_e.ePS_CACHING:
                    return ProgressStatus.Caching;
                case ImportCommon.ProgressStatus_e.ePS_LOADED:
                    return ProgressStatus.Loaded;
                case ImportCommon.ProgressStatus_e.ePS_CANCELED:
                    return ProgressStatus.Canceled;
            }
            // Any native value other than the five listed above lands here, so callers such as
            // ReferenceFile.ProgressStatus see it as Failed.
            return ProgressStatus.Failed;
        }
    }
}
