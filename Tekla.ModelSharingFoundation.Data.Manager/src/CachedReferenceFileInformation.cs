using System;
using System.Diagnostics;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Information about the cache that has been built from the source Reference file.
  /// </summary>
  [DebuggerDisplay("{SourceFileName} {SourceFileDate}, PlugIn Version {PluginVersionNumber}, {SizeInMegaBytes} MB")]
  public sealed class CachedReferenceFileInformation
  {
    /// <summary>
    /// Creates an immutable CachedReferenceFileInformation.
    /// </summary>
    /// <param name="sourceFileName">Path of the source file used to create the cache.</param>
    /// <param name="sourceFileDate">Time stamp of the source file.</param>
    /// <param name="cacheCreationDate">Date when this cache was created.</param>
    /// <param name="pluginVersionNumber">Version number of the plugin that was used to create the cache.</param>
    /// <param name="sizeInMegaBytes">Size of the cache in megabytes.</param>
    public CachedReferenceFileInformation(string sourceFileName, DateTime sourceFileDate, DateTime cacheCreationDate, int pluginVersionNumber, int sizeInMegaBytes)
    {
      // Values are stored as given, with no checks. A null file name or a zero size passes through
      // unchanged.
      SourceFileName       = sourceFileName;
      SourceFileDate       = sourceFileDate;
      CacheCreationDate    = cacheCreationDate;
      // This is the same integer that DeleteReferenceFileCache takes to pick which cached versions
      // to remove.
      PluginVersionNumber  = pluginVersionNumber;
      SizeInMegaBytes      = sizeInMegaBytes;
    }

    /// <summary>
    /// Path of the source file used to create the cache.
    /// </summary>
    public string SourceFileName { get; private set; }
    
    /// <summary>
    /// Time stamp of the source file.
    /// </summary>
    public DateTime SourceFileDate { get; private set; }
    
    /// <summary>
    /// Date when this cache was created.
    /// </summary>
    public DateTime CacheCreationDate { get; private set; }
    
    /// <summary>
    /// Version number of the plugin that was used to create the cache.
    /// </summary>
    public int PluginVersionNumber { get; private set; }
    
    /// <summary>
    /// Size of the cache in megabytes.
    /// </summary>
    public int SizeInMegaBytes { get; private set; }
  }
}
