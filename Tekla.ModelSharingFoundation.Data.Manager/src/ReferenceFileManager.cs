using System.Collections.Generic;
using Interop = Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Class to handle access to the public methods of ReferenceFileManager. 
  /// </summary>
  public sealed class ReferenceFileManager : System.IDisposable
  {
    /// <summary>
    /// One interop manager owns every loaded file and the cache settings. Each ReferenceFile gets a
    /// reference to it, so it must outlive them.
    /// </summary>
    private readonly Interop.InteropForeignObjectManager foreignObjectManager;
      
    /// <summary>
    /// Loaded files are kept here so that Dispose can release any that the caller never unloaded.
    /// </summary>
    private readonly HashSet<ReferenceFile> referenceFiles = new HashSet<ReferenceFile>();

    /// <summary>
    /// Initialize public methods of class ReferenceFileManager.
    /// </summary>
    public ReferenceFileManager()
    {
      // Created once per manager and released only in Dispose.
      this.foreignObjectManager = new Interop.InteropForeignObjectManager();
    }

    /// <summary>
    /// If caching is used or if only the deserializing is used then the cache file will be stored in this path.
    /// Else makes no sence.
    /// </summary>
    public string CacheDirectory
    {
      get
      {
        return foreignObjectManager.CacheDirectory;
      }
      set
      {
        // Set this before LoadReferenceFile, because the value is passed straight to the interop
        // manager.
        foreignObjectManager.CacheDirectory = value;
      }
    }

    /// <summary>
    /// If true - the reference model deserealized from the original format is stored in cache file. If the same model is
    /// loaded the next time under the same plugin version then the deserialization can be replaced with plain old binear
    /// deserialization.
    /// </summary>
    public bool Caching
    {
      get
      {
        return foreignObjectManager.Caching;
      }
      set
      {
        // Takes effect for later loads only, so enable it before LoadReferenceFile to have the
        // cache written.
        foreignObjectManager.Caching = value;
      }
    }

    /// <summary>
    /// Collection of PlugInInformation, containing information about the plugin that is used to read the foreign model.
    /// </summary>
    public IEnumerable<PlugInInformation> PlugInCollection
    {
      get
      {
        // A new snapshot list is built on each get. Later plugin changes do not show up in a list
        // already returned.
        List<PlugInInformation> plugInInformations = new List<PlugInInformation>();
        foreach (Interop.PlugInInformation plugInInfo in foreignObjectManager.PlugIns)
        {
          plugInInformations.Add(new PlugInInformation(
            plugInInfo.Name, plugInInfo.Version, plugInInfo.FileName));
        }

        return plugInInformations;
      }
    }


    /// <summary>
    /// Cached file information.
    /// </summary>
    public IEnumerable<CachedReferenceFileInformation> CachedFilesCollection
    {
      get
      {
        // A new snapshot is built on each read, so call this again after a delete to see the
        // current cache.
        List<CachedReferenceFileInformation> plugInInformations = new List<CachedReferenceFileInformation>();
        foreach (Interop.CachedFileInformation cachedFileInfo in foreignObjectManager.CachedFileInformations)
        {
          plugInInformations.Add(new CachedReferenceFileInformation(
            cachedFileInfo.SourceFileName, cachedFileInfo.SourceFileDate, cachedFileInfo.CacheCreationDate,
            cachedFileInfo.PlugInVersion, cachedFileInfo.CacheUsedInMB));
        }
        
        return plugInInformations;
      }
    }

    /// <summary>
    /// Adds alternative plugin location. By default wizard looks for installed plugins from registry or
    /// responding data files in bin path. If you wish a user the possibility to add plugins from custom locations use
    /// this method. 
    /// </summary>
    /// <param name="plugInLocation">Path to plugins in disk.</param>
    public void AddPlugInLocation(string plugInLocation)
    {
      foreignObjectManager.AddHandlerLocation(plugInLocation);
    }

    /// <summary>
    /// Adds alternative plugin location registry.
    /// </summary>
    public void AddPlugInsFromRegistry()
    {
      foreignObjectManager.AddHandlersFromRegistry();
    }

    /// <summary>
    /// Clears the PlugIn directory collection.
    /// </summary>
    public void ClearPlugIns()
    {
      // Removes all plugin locations. Files can be loaded again only after AddPlugInLocation or
      // AddPlugInsFromRegistry.
      this.foreignObjectManager.ClearHandlers();
    }


    /// <summary>
    /// Deletes the reference file cache.
    /// </summary>
    /// <param name="sourceFileName">Intermediate filename with complete path.</param>
    public bool DeleteReferenceFileCache(string sourceFileName)
    {
      // Passes version 0. How the interop layer reads that value is up to it.
      return DeleteReferenceFileCache(sourceFileName, 0);
    }

    /// <summary>
    /// Deletes the reference file cache.
    /// </summary>
    /// <param name="sourceFileName">Intermediate filename with complete path.</param>
    /// <param name="plugÍnVersion">Deleting reference files cached with given plugin version. Version is comparable integer >=0.</param>
    public bool DeleteReferenceFileCache(string sourceFileName, int plugÍnVersion)
    {
      return foreignObjectManager.DeleteReferenceFileCache(sourceFileName, plugÍnVersion);
    }

    /// <summary>
    /// Loads the reference file with given filename. Caching should be enabled before loading to save the memory bounded
    /// serialization/deserialization process during next loading. Cache is created upon first loading and as long as the
    /// share management software is not updated and there is no major improvements of the foreign import software, it
    /// should be used to access the file - hence the first acces is slow but the following are extremely quick.
    /// </summary>
    /// <param name="fileName">Path to reference file.</param>
    /// <returns>Processed reference file in the callers memory - accessible managed and unmanaged memory buffer.</returns>
    public ReferenceFile LoadReferenceFile(string fileName)
    {
      // The returned id is the only handle for a later UnloadReferenceFile. The wrapper keeps it
      // in InteropReferenceFile.ReferenceFileId.
      int referenceFileId           = foreignObjectManager.LoadReferenceFile(fileName);
      ReferenceFile referenceFile   = new ReferenceFile(foreignObjectManager, referenceFileId);
      // The file is registered so that Dispose can release it if the caller forgets to unload it.
      this.referenceFiles.Add(referenceFile);
      return referenceFile;
    }

    /// <summary>
    /// Unloads the reference file.
    /// </summary>
    /// <param name="referenceFile">Reference file to unload.</param>
    public void UnloadReferenceFile(ReferenceFile referenceFile)
    {
      // Untracked first, so Dispose will not dispose this file a second time.
      this.referenceFiles.Remove(referenceFile);
      // The interop side unloads by id while the wrapper is still alive. Disposing is done last.
      this.foreignObjectManager.UnloadReferenceFile(referenceFile.InteropReferenceFile.ReferenceFileId);
      referenceFile.Dispose();
    }
 
    /// <summary>
    /// Dispose IDisposable.
    /// </summary>
    public void Dispose()
    {
      // Files are disposed before the interop manager they depend on.
      foreach (ReferenceFile referenceFile in this.referenceFiles)
        referenceFile.Dispose();
      this.referenceFiles.Clear();
      // Released last, after every file that refers to it has been disposed.
      this.foreignObjectManager.Dispose();
    }
  }
}
