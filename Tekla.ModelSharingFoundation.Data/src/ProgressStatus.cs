namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Progress status of the loading process.
  /// </summary>
  public enum ProgressStatus
  {
    /// <summary>
    /// Operation failed.
    /// </summary>
    Failed,

    /// <summary>
    /// Operation successfully completed.
    /// </summary>
    Loaded,

    /// <summary>
    /// Loading is in progress.
    /// </summary>
    Loading,

    /// <summary>
    /// No operation, waits for successfully loading the reference file or error handling.
    /// </summary>
    Wait,

    /// <summary>
    /// Progress stopped by user.
    /// </summary>
    Canceled,
    
    /// <summary>
    /// Progress is building a cache.
    /// </summary>
    Caching,

    /// <summary>
    /// Waiting for the file, before loading.
    /// </summary>
    Downloading = Wait,

    Ready = Loaded,

    LoadingFailed = Failed,

    Cancelled = Canceled
  }
}
