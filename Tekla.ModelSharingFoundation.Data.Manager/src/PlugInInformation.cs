using System;
using System.Diagnostics;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Information about the plugin that is used to read the foreign model.
  /// </summary>
  [DebuggerDisplay("PlugIn {Name}:{Version}, {FileName}")]
  public sealed class PlugInInformation
  {
    /// <summary>
    /// Creates an immutable PlugInInformation
    /// </summary>
    /// <param name="name">PlugIn name.</param>
    /// <param name="version">PlugIn version.</param>
    /// <param name="fileName">PlugIn file name.</param>
    public PlugInInformation(string name, string version, string fileName)
    {
      // Stored as given with no validation. The version is kept as a string, unlike the integer
      // plugin version used by the cache.
      Name      = name;
      Version   = version;
      FileName  = fileName;
    }

    /// <summary>
    /// PlugIn file name.
    /// </summary>
    public string FileName { get; private set; }
    
    /// <summary>
    /// PlugIn version.
    /// </summary>
    public string Version { get; private set; }
    
    /// <summary>
    /// PlugIn name.
    /// </summary>
    public string Name { get; private set; }
  }
}
